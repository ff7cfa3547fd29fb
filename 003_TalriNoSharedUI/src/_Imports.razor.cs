namespace TalriNo.SharedUI
{
    public class _Imports
    {
        /// <summary>
        /// Empty body; this class holds no behavior of its own.
        /// </summary>
        protected void Execute()
        {
        }
    }
}
