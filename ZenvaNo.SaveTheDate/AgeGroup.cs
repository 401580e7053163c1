/*
 * Enumerates three age bands: child, adolescent and adult.
 */
namespace ZenvaNo.SaveTheDate
{
    public enum AgeGroup
    {
        Child,
        Adolescent,
        Adult
    }
}
