// Stand-in for SDK namespaces src imports but never uses (Facebook.Unity, BInternal, FluffyUnderware.DevTools.Extensions).
namespace Facebook.Unity { internal static class _ns {} }
namespace BInternal { internal static class _ns {} }
namespace FluffyUnderware.DevTools.Extensions { internal static class _ns {} }
