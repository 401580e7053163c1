/*
 * Declares a single parameterless upload operation.
 */
namespace ZenvaNo.SaveTheDate.Service
{
    public interface ICloudService
    {
        void Upload();
    }
}
