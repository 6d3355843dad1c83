using System;

namespace SELDANOR.Platform.Entities.Constants
{
    /// <summary>Platform application and component ids.</summary>
    public static class Ids
    {
        /// <summary>HRP platform application (009 Constants.HRPPlatformApplicationId).</summary>
        public static readonly Guid HRP = Guid.Parse("9FB1D3A1-28DF-4D1F-B59E-09C4DAAC2AFC");
        /// <summary>HRP admin database component (009 Constants.AdminDatabaseComponent).</summary>
        public static readonly Guid HRPAdmin = Guid.Parse("849660F9-AD75-421C-92AE-412B4FACCAC1");
        /// <summary>Deploy web application; its id appears nowhere in the repo, so this one is fixed here.</summary>
        public static readonly Guid WebDeploy = Guid.Parse("3C1F4E2A-7B5D-4A8E-9F60-2D4B8C7E1A05");
    }
}
