namespace LanreFen.FennoVan.Core.Data.Motion
{
    public interface IConfiguration
    {
        /// <summary>
        /// The robot type for this configuration
        /// </summary>
        RobotType Type { get; }

        /// <summary>
        /// GetUniqueCode is only "supposed" to be unique, so callers that key on it should be ready
        /// for collisions.
        /// </summary>
        string ToString();

        /// <summary>
        /// This method generate an integer that's supposed to be unique for every configurations
        /// </summary>
        /// <returns></returns>
        int GetUniqueCode();
    }
}
