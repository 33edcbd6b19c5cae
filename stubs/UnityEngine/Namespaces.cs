// Stand-in for Unity (UnityEngine.Purchasing, UnityEngine.Rendering): namespaces the scripts import but use nothing from.
namespace UnityEngine.Purchasing { internal static class _Namespace { } }
namespace UnityEngine.Rendering { internal static class _Namespace { } }
