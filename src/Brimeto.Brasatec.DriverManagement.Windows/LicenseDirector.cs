/*
 * Holds a fixed in-memory table of application ids and answers two licensing questions from it.
 * Each row pairs an id with a ban flag and a driver predicate. The predicates are the shared
 * static Func fields declared first, and each tests a driver name against a short list of
 * literals. IsNoLicenseRequired reports whether an id has any unbanned row, whatever the driver.
 * NeedsLicenseCheck first exempts six fixed driver names for every id. It then asks for a check
 * unless an unbanned row with that id has a predicate that accepts the driver. Both methods only
 * read the table, which the static field initializers build once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Brasatec.DriverManagement;

namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// Static with no access modifier, so it is internal. All state lives in private static fields
    /// shared by every caller, and nothing outside the class can add, remove or change rows.
    /// </summary>
    static class LicenseDirector
    {
        /// <summary>
        /// Never looks at its argument, so it accepts every name, including null and empty. A row
        /// using it makes NeedsLicenseCheck return false for its id with any driver.
        /// </summary>
        private static Func<string, bool> AllowAllDrivers = (driverName) => { return true; };

        /// <summary>
        /// Accepts exactly three names. A null or empty driver name equals none of the literals,
        /// because static string.Equals returns false when only one side is null, so the predicate
        /// yields false. The same holds for every list below except AllowAllDrivers.
        /// </summary>
        private static Func<string, bool> AllowGNSSDrivers = (driverName) => 
        {
            // OrdinalIgnoreCase ignores letter case but applies no culture rules and does no
            // trimming, so a name with a leading or trailing space is rejected. The || chain stops
            // at the first hit, so the order of the literals changes only speed, never the result.
            return string.Equals(driverName, "BrimetoRSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "SpectraPrecisionGNSS", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoSPSGNSS", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// Two names. AllowFtgDrivers contains both of them plus two more, so moving a row from
        /// this list to that one only widens the set of exempt drivers. The first name here is also
        /// accepted by AllowTSSpectraDrivers, AllowGARTEBEXPartnerDrivers and AllowTSSSeriesDriver.
        /// </summary>
        private static Func<string, bool> AllowTSDrivers = (driverName) => 
        {
            return string.Equals(driverName, "BrimetoSSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoSPS", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// Four names. Two of them are shared with AllowFtgDrivers and one with
        /// AllowGARTEBEXPartnerDrivers, but none with AllowGNSSDrivers or AllowTSDrivers. A row
        /// using this list therefore still needs a check for every driver those two lists accept.
        /// </summary>
        private static Func<string, bool> AllowEltezaDrivers = (driverName) =>
        {
            return string.Equals(driverName, "EltezaPOS", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoPLT", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BIMRobotic", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "EltezaPLT400", StringComparison.OrdinalIgnoreCase);
        };
        
        private static Func<string, bool> AllowGeospatialDrivers = (driverName) => 
        {
            return string.Equals(driverName, "BrimetoRSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "SpectraPrecisionGNSS", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoSSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "SpectraPrecisionFOCUS30", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// Two names: the first name of AllowTSDrivers, plus one that, among the lists rows use,
        /// appears only here and in AllowGARTEBEXPartnerDrivers.
        /// </summary>
        private static Func<string, bool> AllowTSSpectraDrivers = (driverName) => 
        {
            return string.Equals(driverName, "BrimetoSSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "SpectraPrecisionFOCUS30", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// A superset of AllowTSDrivers: its first two literals are exactly that list, and its last
        /// two also appear in AllowEltezaDrivers. A row using it is exempt for every driver a row
        /// using AllowTSDrivers would be, plus those two.
        /// </summary>
        private static Func<string, bool> AllowFtgDrivers = (driverName) =>
        {
            return string.Equals(driverName, "BrimetoSSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoSPS", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoPLT", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BIMRobotic", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// Five names: two of the three in AllowGNSSDrivers (not its third), both names of
        /// AllowTSSpectraDrivers, and one name from AllowEltezaDrivers. It is not a superset of
        /// AllowGNSSDrivers, so a row moved here from that list would start needing a check for the
        /// omitted driver.
        /// </summary>
        private static Func<string, bool> AllowGARTEBEXPartnerDrivers = (driverName) =>
        {
            return string.Equals(driverName, "BrimetoRSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "SpectraPrecisionGNSS", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BrimetoSSeries", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "SpectraPrecisionFOCUS30", StringComparison.OrdinalIgnoreCase)
                || string.Equals(driverName, "BIMRobotic", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// The narrowest list any row uses: one name, which AllowTSDrivers, AllowTSSpectraDrivers,
        /// AllowFtgDrivers and AllowGARTEBEXPartnerDrivers also accept.
        /// </summary>
        private static Func<string, bool> AllowTSSSeriesDriver = (driverName) =>
        {
            return string.Equals(driverName, "BrimetoSSeries", StringComparison.OrdinalIgnoreCase);
        };

        /// <summary>
        /// Static field initializers run in textual order, so the predicate fields above are
        /// already assigned when these rows capture them. If this list were moved above them, rows
        /// would capture null delegates, and NeedsLicenseCheck would throw a NullReferenceException
        /// once such a row's id matched. Both methods scan the list with Any on every call and only
        /// ask whether a qualifying row exists, so row order never changes a result, and the cost
        /// grows with the number of rows.
        /// </summary>
        private static List<AppLicenseInfo> Entries = new List<AppLicenseInfo>()
        {
            new AppLicenseInfo()
            {
                // This is the only row with IsBanned set, and both public methods discard banned
                // rows. IsNoLicenseRequired therefore returns false for this id. NeedsLicenseCheck
                // returns true for it with any driver except the six exempt names, even though the
                // row's predicate is AllowAllDrivers.
                IsClaimed = true,
                IsBanned = true,
                ApplicationId = "F73D10BA-7866-4a45-8C8F-3211698003C6",
                Description = "NoLicense serial, don't allow it as an application id",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "3C4E1054-7743-4910-8DEA-DCEE627B753F",
                Description = "Penmap",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "41636AD5-B9C1-4AF3-9A7A-2379DCFB9405",
                Description = "TerraFlex Windows",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "AD6B5D47-52AD-446E-AC05-9C1EB46225E9",
                Description = "TerraFlex Next",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "CDBD17F4-A7ED-46A9-8128-F2606B2BD127",
                Description = "TerraFlex Daily",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "F0058AC9-1039-4117-81AD-DD7B420BA6FF",
                Description = "SiteVision",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "72AD1C1E-8C0A-43D6-908F-C5135FBD560F",
                Description = "Penmap",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "FC86389A-4601-44DA-8879-EED6460ACDA0",
                Description = "Elteza",
                IsDriverFree = AllowEltezaDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "3A490812-C518-44C3-8747-E74401F2BD85",
                Description = "BrimetoDL",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "8025222A-2FFE-492F-8DDA-64FD8037DCBF",
                Description = "Brimeto Unity",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "633875A4-8043-4EE2-ACAD-A94329350455",
                Description = "CTCT",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "B6EB1944-B058-4E80-974C-19B6E9A45155",
                Description = "TPSDK Script Runner",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "C55E4CD9-F958-4DF1-AB8B-F9DE44D3C71F",
                Description = "TA",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "0402923F-FD4A-42B6-AA7B-0E4C5EEC3F62",
                Description = "M1",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "4A2D218E-781A-4740-BA49-41482133CD0B",
                Description = "T4D",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "54D1D718-B9B6-4AA3-BB5B-57572D646087",
                Description = "GARTEBEX efitOne",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "F8255344-2044-4364-A4E6-34FB8B36C7A5",
                Description = "GARTEBEX SiteMeasure",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "ED4E3F89-A875-417E-8550-983108850601",
                Description = "GARTEBEX SKY Controller",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "14CD02EF-BEFB-4A91-BEC9-B21A52F6B574",
                Description = "GARTEBEX LANDRiV Pro",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "BC0E4B63-74D3-43B4-89B9-9F7B936396EC",
                Description = "GARTEBEX GUIDER 3D",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "70C5CCB6-7859-41CA-A84C-AA7A5356126B",
                Description = "GARTEBEX GUIDER ZERO",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "9ABE697D-5BB8-406C-8439-DCAEB8040E29",
                Description = "Field Partner A",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "90031211-DD4E-48AB-99F5-5201FD52D6DA",
                Description = "Mapping Partner",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "9841BC7D-80FB-487E-B71B-AEAEF3D0DCEC",
                Description = "Mapping Partner Collector",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "93F078E4-A450-4938-9B89-5578C602F0BF",
                Description = "Mapping Partner Collector beta",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "1C63260C-9694-46F5-99E2-3384AFDF87DE",
                Description = "Mapping Partner Collector daily",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "EB98C0C0-D2A6-49FF-97A3-E4EB56FA1638",
                Description = "Mapping Partner Collector qa",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "FA90E20F-C6F3-4E88-AA4A-2827DBEC1904",
                Description = "Partner Alpha",
                IsDriverFree = AllowAllDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "8EE8F5BE-3442-40DA-848E-B820C9448DAF",
                Description = "Partner Beta",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "BE631FC2-C3A4-4873-838C-9ACE5314AD75",
                Description = "Partner Gamma",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "154A8F69-DD8C-45C1-A0C5-2B8A50A1AB7A",
                Description = "Partner Delta",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "E5DB327B-B544-4854-B477-AF0A56CF6477",
                Description = "Partner Epsilon",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "7D039CC6-C6BC-4392-B5AE-EB63CBF86854",
                Description = "Partner Zeta",
                IsDriverFree = AllowGNSSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "FDB2909A-F85A-4F3D-98D0-59BB334EBCFC",
                Description = "Rail Operator",
                IsDriverFree = AllowTSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "AFB5C9FB-5C9A-4C05-8D5A-3449BA17E66F",
                Description = "Partner Eta",
                IsDriverFree = AllowGARTEBEXPartnerDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "50EE81E0-6114-418F-A91B-7B89CC155A8C",
                Description = "Partner Theta One",
                IsDriverFree = AllowGARTEBEXPartnerDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "A551F247-92A3-42CE-846B-8008FEAAA8E1",
                Description = "Partner Theta Two",
                IsDriverFree = AllowGARTEBEXPartnerDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "6E3996C7-737A-4E29-A9A8-F70690A49FB1",
                Description = "Partner Iota",
                IsDriverFree = AllowTSSpectraDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "67CE8788-98FA-4438-9935-08F483630E6B",
                Description = "Partner Kappa",
                IsDriverFree = AllowTSSpectraDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "74D1A938-46FF-4C86-9195-184E08B8D4B8",
                Description = "Partner Lambda",
                IsDriverFree = AllowFtgDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "CE5E7427-DC0E-4F99-87E6-6BDFA17509DC",
                Description = "Partner Mu - com.example.partnermu",
                IsDriverFree = AllowTSSSeriesDriver,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "8DE19B2B-69C3-4AE4-A217-154930CE9231",
                Description = "Partner Nu",
                IsDriverFree = AllowTSSSeriesDriver,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "64EF15F0-6AEB-443E-9AB0-EB6A08D5315A",
                Description = "Partner Xi",
                IsDriverFree = AllowTSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "91EB945A-49F6-4166-B4D1-63637DF15C65",
                Description = "University Omicron",
                IsDriverFree = AllowTSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "1EDDC2F2-7A4F-43D8-9625-FABD51E5ABB3",
                Description = "Institute Pi",
                IsDriverFree = AllowTSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "3FED573C-5F4E-456F-A92D-0B852FCD7E5C",
                Description = "Partner Rho",
                IsDriverFree = AllowTSDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "EB92B6BA-D218-4DB6-AE33-31A637578A3F",
                Description = "Elteza Geodata",
                IsDriverFree = AllowEltezaDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "A7E7B1D0-6C99-405F-89EB-671C081042B9",
                Description = "Elteza TosCAD",
                IsDriverFree = AllowEltezaDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "CA00079B-DC23-4293-8F86-9F71DC17DCDE",
                Description = "Elteza App1",
                IsDriverFree = AllowEltezaDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "C62D9F26-6C15-4705-B521-76C7F8822561",
                Description = "Elteza App2",
                IsDriverFree = AllowEltezaDrivers,
            },
            new AppLicenseInfo()
            {
                IsClaimed = true,
                IsBanned = false,
                ApplicationId = "1E7D9BEA-9A9B-4884-AA34-59E6552EE6C2",
                Description = "Elteza App3",
                IsDriverFree = AllowEltezaDrivers,
            },

            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "B00216AA-150F-4135-8F18-47B32E22A4F3",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "04783436-EB64-422C-B9AC-C42D645767EC",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "F133F8A0-3BC0-4148-9D5F-47D715668D7A",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "C1BB495C-22AF-48E5-A89C-5E3F9761F20F",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "EAD9F2EF-6541-4D00-929D-F3F43A219FF1",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "6FE3D983-0E73-4FE6-9D50-5FDD6535D91F",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "848DCEBC-BB78-4426-B67A-ACE0339E4D2A",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "1F498748-F7E3-45C3-BFF8-75D0F95FFA8B",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "B03D8C17-E9A3-4561-B956-4F01D228C08F",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "4428139B-CDDB-406F-A60C-467EC1B61CA2",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "85D67696-5429-4F9B-9561-BB5C007697BB",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "C045BD46-2027-4572-9FCA-80AE056D112A",
                Description = "",
                IsDriverFree = AllowAllDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "3A7EF10F-F5DA-42A8-991C-F632D9321671",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "AAE60AF7-D561-4534-8C9A-B8AC7CC16261",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "63AF8640-E968-4DBE-8A62-A65116C414B5",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "DC518CED-2A3A-4AA9-9275-D948D31B7DE0",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "79546273-ACAC-4C73-A15B-D16E0B3C912E",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "9199DECF-F0FF-4DB1-B349-0C82145CA4A8",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "56FEBFDF-6360-4F8B-8FFC-5729B54B7BEB",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "A5C03041-A298-47F3-84CE-3EE9EE532701",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "F4B7B6CE-6AB4-4F34-BB77-4ECDA821D7F2",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "72E5FABD-1744-454A-8D23-0EEB6EFF3F64",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "9BAE5A54-469F-4121-B9D1-78085365C94E",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "B2D824BF-86DB-42B9-95FF-649CCC05209C",
                Description = "",
                IsDriverFree = AllowTSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "F2D6266C-F71F-4BFE-9C9E-7DABCB5D9F85",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "F59AC61B-FD76-4197-93F0-3396776D2065",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "C1321524-3EBC-44ED-9E18-3A414B5DA6E9",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "3F564FE7-D4BE-47F4-8928-BBAB8E863A9E",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "A3693087-C485-4866-9FFC-64754538BC84",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "2CE92BC7-5400-4823-9D11-915C4C38132E",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "68D64D1C-5E52-49AB-ABB1-69A02EAA9B0A",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "B6913E34-7AC5-4C26-9AB5-D45609B68B98",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "45F13195-850D-48B5-AAB0-81ED8E4500A4",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "8316F81C-FB4F-4737-952A-88794B804077",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "C8840170-A6D0-4118-860D-A0F68B7B055C",
                Description = "",
                IsDriverFree = AllowFtgDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "011BC88E-FF3F-4180-B75C-BFFB211E49D4",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "B14D0E9B-A7D5-4769-953A-429756F240F2",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "A9469E8B-F358-46BB-9FD8-E46807751EDA",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "E75AF638-F0A9-46AC-B2E4-9DF38A31CE95",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "7035B81B-440F-425B-9453-2F1620386771",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "16714FFF-A9B8-42B3-B579-651D2D1B2574",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "99F909AC-F148-449C-BFB3-892A2F6BD326",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "C1B7174C-83B4-4E53-B382-EBE2DECE28F7",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "4BAAFF2E-CAAB-42B6-B520-07DC2B59D563",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "A80F2153-F284-4C7D-965C-1EC7925D26F9",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "37541F39-705A-4530-A6CA-623F7C038E72",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "7B00C8E7-7954-4623-9718-02CF18488AC1",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "5DAD24E8-CE98-4E05-BC9B-138178A426CC",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "64CCA5E8-9BE2-4948-88D3-4DB3701D5A3E",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "B645F3ED-FDC2-437F-BA1C-E5E1606BA902",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "F77E62CF-EA99-4031-889F-7F99AFCDA740",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "86B83F7C-BD47-4E0C-8C0D-52F4F51F74F4",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "25E5DF99-F0F3-493E-8057-841B86FB4FC3",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
            new AppLicenseInfo()
            {
                IsClaimed = false,
            IsBanned = false,
                ApplicationId = "E4AA190D-0B53-4897-B892-8B1DE0D73F57",
                Description = "",
                IsDriverFree = AllowGNSSDrivers, 
            },
        };

        /// <summary>
        /// One row of the table. Both public methods compare ApplicationId case-insensitively,
        /// IsBanned removes the row from every match, and only NeedsLicenseCheck consults
        /// IsDriverFree.
        /// </summary>
        private class AppLicenseInfo
        {
            public bool IsClaimed { get; set; }
            /// <summary>
            /// When true, the id behaves as if it were absent from the table. In NeedsLicenseCheck
            /// this test comes last in the condition, so a banned row's predicate still runs before
            /// the row is discarded. That matters only if a predicate ever gains side effects.
            /// </summary>
            public bool IsBanned { get; set; }

            /// <summary>
            /// Compared with CurrentCultureIgnoreCase, so lower-case or mixed-case text of the same
            /// GUID still matches. The text is never parsed into a Guid, so braces, missing hyphens
            /// or surrounding whitespace in the caller's id cause a miss.
            /// </summary>
            public string ApplicationId { get; set; }
            /// <summary>
            /// Takes the caller's driver name and returns true when that driver needs no license
            /// check for this row's id. Only NeedsLicenseCheck calls it, and only after the id has
            /// matched. Every row in the table sets it; a row left null would make
            /// NeedsLicenseCheck throw as soon as its id was queried.
            /// </summary>
            public Func<string, bool> IsDriverFree { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// Returns true when an unbanned row carries the id, without looking at drivers, so a row
        /// that accepts a single driver still counts. Example: the id of a row using
        /// AllowTSSSeriesDriver gives true here, yet NeedsLicenseCheck with that id and one of
        /// AllowGNSSDrivers's names still returns true. A null id gives false, because
        /// String.Equals(string, StringComparison) returns false for a null argument. An id not in
        /// the table, or found only on the banned row, also gives false.
        /// </summary>
        public static bool IsNoLicenseRequired(string applicationId)
        {
            // The id test comes first in the condition, so IsBanned is read only for rows with the
            // requested id. Any stops at the first row that qualifies.
            return Entries.Any(x => x.ApplicationId.Equals(applicationId, StringComparison.CurrentCultureIgnoreCase) && !x.IsBanned);
        }

        /// <summary>
        /// Returns false, meaning no check, in two cases: the driver is one of the six names below,
        /// whatever the id (even null, unknown or banned), or an unbanned row has the id and its
        /// predicate accepts the driver. Every other case returns true: an unknown or null id, the
        /// banned id, or a driver the row's list omits.
        /// </summary>
        public static bool NeedsLicenseCheck(string applicationId, string driverLicenseName)
        {
            // These early returns run before the table is read, and none of the six names appears
            // in any predicate list. Without them, each of these drivers would need a check for
            // every id except those whose rows use AllowAllDrivers. A name added here is exempt
            // for every application.
            if (string.Equals(driverLicenseName, "BrimetoMockGnss", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (string.Equals(driverLicenseName, "BrimetoMockTS", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (string.Equals(driverLicenseName, "BrimetoMockScanner", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Compared OrdinalIgnoreCase like the other five exempt names and like every predicate
            // list, so casing of the incoming driver name never matters.
            if (string.Equals(driverLicenseName, "AndroidInternalGPS", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (string.Equals(driverLicenseName, "BrimetoTarget", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (string.Equals(driverLicenseName, "BrimetoMockCamera", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Negating Any makes the answer true exactly when no qualifying row exists. Example:
            // an id whose row uses AllowTSDrivers, with that list's first name in any casing. The
            // id matches, the predicate returns true, the row is unbanned, Any yields true, and
            // the method returns false. Same id with one of AllowGNSSDrivers's names: the
            // predicate returns false, no other row holds the id, Any yields false, and the result
            // is true. If an id ever appeared on two rows, a pass on either row would be enough.
            return !Entries.Any(x => x.ApplicationId.Equals(applicationId, StringComparison.CurrentCultureIgnoreCase) && x.IsDriverFree(driverLicenseName) && !x.IsBanned);
        }
    }
}
