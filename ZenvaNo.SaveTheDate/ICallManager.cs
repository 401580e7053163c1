/*
 * Declares a single operation that places a call to a number string.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface ICallManager
    { 
         void Call(string number);
    }
}
