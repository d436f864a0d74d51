// Stand-in for PulseEngine: the scripts only import the namespace and call none of it.
namespace PulseEngine
{
    public static class PulseInfo { }
}
