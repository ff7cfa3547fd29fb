namespace TalriNo.Shared.Managers
{
    /// <summary>
    /// Správa verze apliakce a API
    /// </summary>
    public static class VersionManager
    {
        /// <summary>
        /// Verze api. Musí souhlasit verze api ve verzi klienta a verze serveru
        /// </summary>
        public static int APIVersion => 6;

        /// <summary>
        /// Zkontroluje verzi serveru vůči verzi klienta. Verze klienta nenesmí být nižší než verze serveru, pokud je, pak metoda vrací false.
        /// To znamená, že klient nemůže úpspěšně zpracovat přijatá data. V opačném případě vrací true. Pokud je verze klienta >= než verze serveru.
        /// </summary>
        /// <param name="serverVersion"></param>
        /// <returns></returns>
        public static bool CheckVersion(int serverVersion)
        {
            // The client accepts any server version up to its own: with APIVersion 6, a server at
            // 5 or 6 passes and 7 fails. Raising APIVersion makes this client accept newer
            // servers.
            if (VersionManager.APIVersion < serverVersion)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}
