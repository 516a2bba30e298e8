/*
 * Groups validation records by thread id, chaining each record to the prior record of its thread
 * and widening EndTime to the latest end seen; StartTime is never updated here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.Services.Validation
{
    [Serializable]
    public class ValidationInfoContainer
    {
        public string Name { get; set; }

        public TimeSpan StartTime { get; set; } = TimeSpan.Zero;

        public TimeSpan EndTime { get; set; } = TimeSpan.Zero;

        public Dictionary<int, List<ValidationInfo>> ValidationInfos { get; } = new Dictionary<int, List<ValidationInfo>>();

        public int ThreadId { get; set; }

        public BfKey CommandId { get; set; }

        public void AddInfo(ValidationInfo info)
        {
            if (!ValidationInfos.TryGetValue(info.ThreadId, out List<ValidationInfo> list))
            {
                list = new List<ValidationInfo>();
                ValidationInfos.Add(info.ThreadId, list);
            }

            // Reading the last item before Add links the record to its predecessor; in the other
            // order the record would point to itself.
            info.Previous = list.LastOrDefault();
            list.Add(info);

            // For example, records ending at 5 s and then at 3 s leave EndTime at 5 s.
            if (info.EndTime > EndTime)
            {
                EndTime = info.EndTime;
            }
        }
    }
}
