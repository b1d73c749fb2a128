namespace Installer.Enums
{
    /// <summary>
    /// Represents the possible results of the activation key validation.
    /// </summary>
    public enum SerialValidationResultEnum
    {
        /// <summary>
        /// Constant to define uninitialized value.
        /// </summary>
        ResultUndefined = -1,

        /// <summary>
        /// Successfully validated.
        /// </summary>
        SuccessfullyValidated = 0,

        /// <summary>
        /// Invalid Activation Key. 
        /// </summary>
        InvalidSerialNumberError,

        /// <summary>
        /// Invalid Username.
        /// </summary>
        InvalidUserNameError,

        /// <summary>
        /// Activation key has been used on the maximum allowed number of computers. 
        /// </summary>
        MacAddressesLimitOverflowError,

        /// <summary>
        /// MAC address of the client wasn't found in the Database.
        /// </summary>
        NoSuchMacAddressInDBError,

        /// <summary>
        /// Email should not be empty. 
        /// </summary>
        InvalidEmailAddressInDBError,

        /// <summary>
        /// No connection to the Database with account handling.
        /// </summary>
        ConnectionToDBFailed,

        /// <summary>
        /// Some errors occurred on the server side while executing stored function.
        /// </summary>
        StoredFunctionCallFailed,

        /// <summary>
        /// This serial can't be used for users who have bought the productM but can be used for the users who are using one for discount. 
        /// </summary>
        SerialOnlyForDiscount,

        /// <summary>
        /// Request to the server wasn't sent cause of the absence of internet connection.
        /// </summary>
        ConnectionToServerFailed
    }
}
