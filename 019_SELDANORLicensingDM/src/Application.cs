/*
 * Holds a licensed application's identity and the limits that bound it: the constructor supplies
 * Id and Name, and the limit set is attached afterwards through Limits.
 */
using SELDANOR.Licensing.DM.Limits;

namespace SELDANOR.Licensing.DM
{
    /// <summary>
    /// Represents an application to which licenses apply.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Gets or sets unique key of an application.
        /// Format of this field is application defined.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets friendly name for the application.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets set of limits that define application boundaries.
        /// </summary>
        public LimitsRepository Limits { get; set; }

        /// <summary>
        /// Initializes a new instance of Application.
        /// </summary>
        /// <param name="id">Unique key of an application.</param>
        /// <param name="name">Friendly name for the application.</param>
        public Application(string id, string name)
        {
            // Neither value is checked, so null or empty ids and names are stored as given; Limits
            // stays null until assigned.
            Id = id;
            Name = name;
        }
    }
}
