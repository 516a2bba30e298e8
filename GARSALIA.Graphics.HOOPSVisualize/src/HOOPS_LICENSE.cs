/// <summary>
/// Exposes the HOOPS license key string through the static read-only field KEY.
/// </summary>
public class HOOPS_LICENSE
{
    public static readonly string KEY = "YOUR_HOOPS_LICENSE_KEY";
}
