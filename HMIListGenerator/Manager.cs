namespace HMIListGenerator
{
    public static class Manager
    {
        /// <summary>
        /// Writes to target the IDX of every listing line that starts with tag (e.g. "ANALI:" or "LOGLI:"),
        /// one per line in file order, zeros kept: the manager list a package carries.
        /// </summary>
        public static void Managerlist(string listing, string tag, string target)
        {
            Resources.Make_Enumeration(new string[] { "-Managerlists", listing, target, tag, "IDX" });
        }
    }
}
