namespace SELDANOR.Common.Interceptors
{
    /// <summary>
    /// Marker interface: MultiServiceLocator looks for [DependencySignal] classes implementing a
    /// sub-interface of it.
    /// </summary>
    public interface IInterceptor
    {
    }
}
