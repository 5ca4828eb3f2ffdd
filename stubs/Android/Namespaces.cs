// Stand-in for namespaces of Mono.Android, AndroidX, Material and Play services that the app imports but uses nothing
// from. A namespace is seen by other assemblies only when it holds a type, so each holds one internal placeholder.
namespace Java.Interop { internal static class Placeholder { } }
namespace Java.Nio { internal static class Placeholder { } }
namespace Java.Text { internal static class Placeholder { } }
namespace Java.Util { internal static class Placeholder { } }
namespace Java.Util.Functions { internal static class Placeholder { } }
namespace Android.Views.Animations { internal static class Placeholder { } }
namespace AndroidX.AppCompat.View { internal static class Placeholder { } }
namespace AndroidX.Lifecycle { internal static class Placeholder { } }
namespace Google.Android.Material.Button { internal static class Placeholder { } }
namespace Android.Gms.Common { internal static class Placeholder { } }
