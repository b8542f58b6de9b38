namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// A hot fix as the database server lists it (HotfixAusgabe) and as an installed GUI hot fix
    /// records itself ({HotFixId}.json beside the program): it applies to the client versions from
    /// Version up to Version.PatchVersion; BuildIdGui numbers its GUI part (none without one).
    /// </summary>
    public class HotFix
    {
        public string HotFixId { get; set; }

        public int? BuildIdGui { get; set; }

        public string Version { get; set; }

        public string PatchVersion { get; set; }

        public string Information { get; set; }

        public override string ToString()
        {
            return this.HotFixId + " (" + this.Version + "." + this.PatchVersion + ", GUI " + this.BuildIdGui + ")";
        }
    }
}
