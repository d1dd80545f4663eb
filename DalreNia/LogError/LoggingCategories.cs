namespace DalreNia.LogError
{
    public enum LoggingCategories
    { 
        /// <summary>
        /// Debug is whatever you need it to be
        /// </summary>
        Debug,
        /// <summary>
        /// Notifiction is single event statuses
        /// </summary>
        Notification,
        /// <summary>
        /// A general exception outside data access and controller groups
        /// </summary>
        GeneralError,
        /// <summary>
        /// Any data access exceptions
        /// </summary>
        DataAccessError,
        /// <summary>
        /// Any controller exceptions
        /// </summary>
        ControllerError
    };
}
