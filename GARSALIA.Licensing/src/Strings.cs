/*
 * Supplies localized licensing messages, one static property per message, each looked up through a
 * shared translator using the property's own name as key.
 */
using GARSALIA.Core;
using System.Runtime.CompilerServices;

namespace GARSALIA.Licensing
{
  internal class Strings
  {
    /// <summary>
    /// Must be assigned before any message is read; while it is null, every property returns null.
    /// </summary>
    public static ITranslate Translator { get; set; }

    /// <summary>
    /// CallerMemberName fills key with the calling property's name, so reading Trial_Expires_ looks
    /// up the key "Trial_Expires_".
    /// </summary>
    private static string GetString([CallerMemberName] string key = null) => Translator?.GetString(key);

    /// <summary>
    /// Renaming any of these properties changes the key looked up, so the translator's entries must
    /// match the new name.
    /// </summary>
    public static string No_internet_connection_available__could_not_return_license_to_server_
    {
      get { return GetString(); }
    }
    public static string No_internet_connection_available__please_activate_manually
    {
      get { return GetString(); }
    }
    public static string WARNING__Maintenance_Expires_in_
    {
      get { return GetString(); }
    }
    public static string Your_Maintenance_Expired_on_
    {
      get { return GetString(); }
    }
    public static string Subscription_Expires_
    {
      get { return GetString(); }
    }
    public static string WARNING__Subscription_Expires_in_
    {
      get { return GetString(); }
    }
    public static string Your_License_Must_be_Refreshed_to_Continue_
    {
      get { return GetString(); }
    }
    public static string Internet_Connectivity_Required_
    {
      get { return GetString(); }
    }
    public static string Restart_the_application_with_an_Internet_Connection_
    {
      get { return GetString(); }
    }
    public static string Trial_Expires_
    {
      get { return GetString(); }
    }
    public static string WARNING__Trial_Expires_in_
    {
      get { return GetString(); }
    }
    public static string No_license_code_specified_
    {
      get { return GetString(); }
    }
    public static string No_active_license_code_acquired
    {
      get { return GetString(); }
    }
  }
}
