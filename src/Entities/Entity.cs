using System;

namespace Garretor.Entities
{
    /// <summary>
    /// Base of every stored row: its Id and the time the repository first stored it.
    /// </summary>
    public class Entity
    {
        public Entity()
        {
        }

        public Entity(long Id)
        {
            this.Id = Id;
        }

        public virtual long Id { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
