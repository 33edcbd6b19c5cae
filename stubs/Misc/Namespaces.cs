// Stand-in for plugins whose namespaces the scripts import but use nothing from (MoreMountains.Tools, BitBenderGames, Lean.Pool, SimpleJSON, NaughtyAttributes, Spine.Unity.Examples).
namespace MoreMountains.Tools { internal static class NamespacePlaceholder { } }
namespace BitBenderGames { internal static class NamespacePlaceholder { } }
namespace Lean.Pool { internal static class NamespacePlaceholder { } }
namespace SimpleJSON { internal static class NamespacePlaceholder { } }
namespace NaughtyAttributes { internal static class NamespacePlaceholder { } }
namespace Spine.Unity.Examples { internal static class NamespacePlaceholder { } }
