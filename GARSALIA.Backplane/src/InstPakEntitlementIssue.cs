/*
 * Reports an entitlement problem, currently only blocked scanning, to the backplane.
 */
namespace GARSALIA.Backplane;

public enum EntitlementIssues
{
    ScanningBlocked
}

public class InstPakEntitlementIssue : InstPak
{
    public EntitlementIssues issue;
}
