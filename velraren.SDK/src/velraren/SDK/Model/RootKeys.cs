namespace velraren.SDK.Model
{
    /// <summary>
    /// Locations a cleanup item can live: user registry, machine registry, or scheduled task.
    /// </summary>
    public enum RootKeys
    {
        HKEY_CURRENT_USER,  // User's registry "HKEY_CURRENT_USER"
        HKEY_LOCAL_MACHINE, // Computer's registry "HKEY_LOCAL_MACHINE"
        /// <summary>
        /// Not a registry hive; the item names a scheduled task.
        /// </summary>
        Task, // Task TaskName
    }
}
