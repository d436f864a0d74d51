// Stand-in for ootii's message dispatcher (com.ootii.Messages): the scripts only import the namespace and call none of it.
namespace com.ootii.Messages
{
    public interface IMessage { }
}
