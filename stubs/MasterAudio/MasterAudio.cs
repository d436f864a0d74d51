// Stand-in for Dark Tonic's Master Audio: the scripts only import the namespace and call none of it.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio { }
}
