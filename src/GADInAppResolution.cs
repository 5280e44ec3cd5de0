// The possible outcomes from the various in-app purchase resolution scenarios.
public enum GADInAppResolution
{
    /// <summary>
    /// RESOLUTION_SUCCESS is 0, so an unset result reads as success.
    /// </summary>
    RESOLUTION_SUCCESS,

    RESOLUTION_FAILURE,

    RESOLUTION_INVALID_PRODUCT,

    RESOLUTION_CANCELLED
}
