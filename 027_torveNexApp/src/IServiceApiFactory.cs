/*
 * Creates named, typed service handles that expose Service and a Clear call; T must be a class.
 */
namespace torveNex.App
{
    public interface IServiceApiFactory
    {
        IServiceApi<T> CreateService<T>(string serviceName) where T : class;
    }

    public interface IServiceApi<out T> where T : class
    {
        T Service { get; }

        void Clear();
    }
}
