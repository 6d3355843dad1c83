/*
 * Groups a list of ProfileSetting entries under one environment id.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class ProfileSettings {
        public Guid EnvironmentId { get; set; }
        public List<ProfileSetting> Settings { get; set; }
    }
}
