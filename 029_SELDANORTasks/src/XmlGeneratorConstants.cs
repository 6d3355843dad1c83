/*
 * Groups the GUID strings that XmlGenerator compares type ids against, with one nested class each
 * for operation types, import source types, file source locations and parameter types. Callers
 * parse them with new Guid at each comparison, so each value must stay a valid GUID string or the
 * parse throws a FormatException; letter case does not affect matching.
 */
namespace SELDANOR.Tasks
{
    public class XmlGeneratorConstants
    {
        public class OperationTypes
        {
            public const string DatabaseCall = "2762608E-DDB4-49EC-BFB3-38C45ED94AB7";
            public const string HttpCall = "6FC0A7FC-2CF6-49F4-9DCE-DAECD23152A5";
            public const string Email = "3CDB0653-CCF5-4E25-AFA5-BA81E22CB08B";
            public const string Import = "40BCCA39-8B38-4EF2-A6CF-8036E6FE0806";
            public const string Export = "BCADA481-40C8-4C66-BD40-02164A895180";
            public const string DeleteFiles = "DA51D30D-0D49-4FD2-8CC1-B639FC64AED8";
            public const string DatabaseBackup = "E0AF5162-DE6D-4D0E-9889-439FA837AA5A";                
        }

        public class SourceTypes
        {
            public const string Database = "04C28B0C-E595-4C1D-8654-7A480C83512B";
            public const string File = "9DB696C5-A7F5-4449-B6E9-EE4E643967C5";
        }

        public class FilesSourceTypes
        {
            public const string Path = "C720E07C-2A35-4E6D-B6EE-4DD67BD329B0";
            public const string Ftp = "D561A6DC-14BB-4CFD-B229-6BF07DF8D7FA";
        }

        public class ParameterTypes
        {
            /// <summary>
            /// XmlGenerator checks only for Static; a parameter with any other type id is written
            /// as provisioning.
            /// </summary>
            public const string Static = "335256CE-D2B4-427D-B98C-9CA78062289B";
            public const string Dynamic = "CC2F4E77-6837-492C-9AD1-C6C7F6CEFCF2";
        }
    }
}
