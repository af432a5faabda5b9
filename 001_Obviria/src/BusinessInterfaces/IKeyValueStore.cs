/*
 * Declares a typed key-value store. Each Get overload returns a bool alongside its out value, and
 * the Set overloads cover the same four types.
 */
namespace Obviria.BusinessInterfaces
{
    public interface IKeyValueStore
    {
        bool Get(string key, out bool value);
        bool Get(string key, out int value);
        bool Get(string key, out string value);
        bool Get(string key, out System.DateTime value);
        void Set(string key, bool value);
        void Set(string key, int value);
        void Set(string key, string value);
        void Set(string key, System.DateTime value);
        /// <summary>
        /// Loading from the Azure table is a separate call from Get and Set.
        /// </summary>
        void LoadDataFromAzureTable();
    }
}
