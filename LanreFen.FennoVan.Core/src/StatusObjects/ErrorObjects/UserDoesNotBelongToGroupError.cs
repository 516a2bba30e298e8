/*
 * System-category error with a null key that records the user name and the group name it was
 * given.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class UserDoesNotBelongToGroupError : Error
    {
        public UserDoesNotBelongToGroupError(string userName, string windowsGroup) : base(null, Category.System)
        {
            UserName = userName;
            WindowsGroup = windowsGroup;
        }

        public string UserName { get; }

        public string WindowsGroup { get; }
    }
}
