/*
 * Holds one rep item path string, set by the constructor and exposed through a public field.
 */
namespace JalriLor
{
    class PRCRepItemM
    {
        public string RepItemPath;
        public PRCRepItemM(string repItemPath)
        {
            RepItemPath = repItemPath;
        }
    }
}
