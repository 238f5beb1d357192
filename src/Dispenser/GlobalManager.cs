using System.Collections.Concurrent;

namespace Garretor.Dispenser
{
    /// <summary>
    /// Managers registered by name, for code that is handed none.
    /// </summary>
    public class GlobalManager
    {
        private readonly ConcurrentDictionary<string, object> _managers = new ConcurrentDictionary<string, object>();

        public static GlobalManager Instance { get; } = new GlobalManager();

        public void RegisterManager(string name, object manager)
        {
            _managers[name] = manager;
        }

        /// <summary>
        /// Returns null where no manager of that type is registered under the name.
        /// </summary>
        public T GetManager<T>(string name) where T : class
        {
            return _managers.TryGetValue(name, out var manager) ? manager as T : null;
        }
    }
}
