/*
 * Shared constants: a default application Guid and a UI page size.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Constants {
        /// <summary>
        /// Parsed once when the type initializes.
        /// </summary>
        public static readonly Guid DefaultApplicationId = Guid.Parse("9fb1d3a1-28df-4d1f-b59e-09c4daac2afc");

        public class UI {
            public const int PageSize = 25;
        }
    }
}
