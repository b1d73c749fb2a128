using Unity;

namespace Installer.Helpers
{
    /// <summary>
    /// The installer's Unity container, filled at the start.
    /// </summary>
    public static class IoCContainer
    {
        public static IUnityContainer Instance { get; } = new UnityContainer();
    }
}
