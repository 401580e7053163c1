/*
 * One operation takes or picks a picture, given a method string.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface ICamera
    {
        void TakeOrPickAPicture(string method);
    }
}
