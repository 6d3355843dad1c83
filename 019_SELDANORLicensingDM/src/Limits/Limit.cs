/*
 * Defines the shared shape of every license restriction, which only derived classes can create,
 * each named by an Id and a Name.
 */
namespace SELDANOR.Licensing.DM.Limits
{
    /// <summary>
    /// Represents license restrictions that are applied to a license.
    /// </summary>
    public abstract class Limit
    {
        /// <summary>
        /// Gets or sets unique key of a Limit.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets friendly name for the Limit.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Limit type.
        /// </summary>
        public LimitTypes Type { get; set; }

        /// <summary>
        /// Initializes a new instance of Limit.
        /// </summary>
        /// <param name="id">Unique key of a Limit.</param>
        /// <param name="name">Friendly name for the Limit.</param>
        public Limit(string id, string name)
        {
            // Only Id and Name are assigned here; Type keeps the default LimitTypes value until a
            // derived class or caller sets it.
            Id = id;
            Name = name;
        }
    }
}
