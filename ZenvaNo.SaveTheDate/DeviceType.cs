/*
 * Distinguishes two device form factors, phone and tablet.
 */
namespace ZenvaNo.SaveTheDate
{
    public enum DeviceType
    {
        Phone,
        Tablet
    }
}
