/*
 * Supplies a base URL string through a single parameterless Get call.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface IBaseURL
    {
        string Get();
    }
}
