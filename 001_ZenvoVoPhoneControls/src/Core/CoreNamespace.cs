namespace ZenvoVo.Core
{
    /// <summary>
    /// Holds the ZenvoVo.Core namespace, which the apps name in a using directive.
    /// </summary>
    internal static class CoreNamespace
    {
    }
}
