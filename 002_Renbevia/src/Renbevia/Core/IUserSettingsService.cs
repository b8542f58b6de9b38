namespace Renbevia.Core
{
    /// <summary>
    /// Settings of the current user, kept per context and key.
    /// </summary>
    public interface IUserSettingsService
    {
        /// <summary>
        /// Returns the stored value, or the default of <typeparamref name="T"/> when there is none.
        /// </summary>
        T GetUserSettings<T>(object callingObject, string key, string context);

        void SetUserSettings<T>(object callingObject, string key, T value, string context);
    }
}
