namespace Garretor.Distributed.ID
{
    public interface IIDGenerator<T>
    {
        /// <summary>
        /// Returns a new id, never one that this generator gave before.
        /// </summary>
        T Create();
    }
}
