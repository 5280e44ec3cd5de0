using UnityEngine;

/// <summary>
/// Used to set the position of the GameObject or Transform based on screen coordinates
/// Note: This is dependent on the main camera
/// Use Case: Put the object somewhere independent of Resolution and Aspect Ratio (in the lower left for example)
/// </summary>
public static class ScreenPlacementExtension
{
    /// <summary>
    /// GameObject extension methods.
    /// </summary>
    public static void ScreenPlacement ( this GameObject target, ScreenPosition position )
    {
        // Camera.main needs a camera tagged MainCamera; without one the placement fails on a null
        // camera.
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, Vector2.zero, Camera.main );
    }
    public static void ScreenPlacement ( this GameObject target, ScreenPosition position, Camera renderingCamera )
    {
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, Vector2.zero, renderingCamera );
    }
    public static void ScreenPlacement ( this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge )
    {
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, pixelsFromEdge, Camera.main );
    }
    public static void ScreenPlacement ( this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera )
    {
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, pixelsFromEdge, renderingCamera );
    }

    /// <summary>
    /// Transform extension methods.
    /// </summary>
    public static void ScreenPlacement ( this Transform target, ScreenPosition position )
    {
        // A Transform's transform property returns that same Transform.
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, Vector2.zero, Camera.main );
    }
    public static void ScreenPlacement ( this Transform target, ScreenPosition position, Camera renderingCamera )
    {
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, Vector2.zero, renderingCamera );
    }
    public static void ScreenPlacement ( this Transform target, ScreenPosition position, Vector2 pixelsFromEdge )
    {
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, pixelsFromEdge, Camera.main );
    }
    public static void ScreenPlacement ( this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera )
    {
        Transform theTransform = target.transform;
        //Get over writing warnings here unless it's done this way:
        DoScreenPlacement ( theTransform, position, pixelsFromEdge, renderingCamera );
    }

    /// <summary>
    /// Method that actually does the work, called by the extensions
    /// </summary>
    private static void DoScreenPlacement ( this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera )
    {
        Vector3 screenPosition = Vector3.zero;
        // Depth is measured along world z, so the object keeps its own z only when the camera
        // looks straight along +z. A camera at z -10 and an object at z 0 give a depth of 10.
        float zDepth = -renderingCamera.transform.position.z + target.position.z;

        // The possible ScreenPlacements
        switch ( position )
        {
            // pixelsFromEdge.x moves inward from the left or right edge and rightward on the
            // middle column. pixelsFromEdge.y moves down from the top and middle rows and up from
            // the bottom row.
            case ScreenPosition.UpperLeft:
                // Unity screen coordinates set the origin value ( 0, 0 ) in the bottom left corner
                // We use ScreenToWorldPoint and pass in a Vector 3 with the x and y corresponding to Unity's screen coordinates
                // The z coordinate is the distance from the plane of the camera to the plane on which you want to place the object
                // in parallel with the camera ( NOT the camera's forward direction )
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zDepth ) );
                break;
            // Screen.width / 2 is integer division, so an odd width of 1081 gives a centre column
            // of 540.
            case ScreenPosition.UpperMiddle:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( ( Screen.width / 2 ) + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zDepth ) );
                break;
            case ScreenPosition.UpperRight:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zDepth ) );
                break;
            // On a 1920x1080 screen, an offset of (20, 30) targets pixel (20, 510).
            case ScreenPosition.Left:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( pixelsFromEdge.x, ( Screen.height / 2 ) - pixelsFromEdge.y, zDepth ) );
                break;
            case ScreenPosition.Middle:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( ( Screen.width / 2 ) + pixelsFromEdge.x, ( Screen.height / 2 ) - pixelsFromEdge.y, zDepth ) );
                break;
            case ScreenPosition.Right:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( Screen.width - pixelsFromEdge.x, ( Screen.height / 2 ) - pixelsFromEdge.y, zDepth ) );
                break;
            case ScreenPosition.LowerLeft:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( pixelsFromEdge.x, pixelsFromEdge.y, zDepth ) );
                break;
            case ScreenPosition.LowerMiddle:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( ( Screen.width / 2 ) + pixelsFromEdge.x, pixelsFromEdge.y, zDepth ) );
                break;
            // On a 1920x1080 screen, an offset of (20, 30) targets pixel (1900, 30).
            case ScreenPosition.LowerRight:
                // See comment above
                screenPosition = renderingCamera.ScreenToWorldPoint ( new Vector3 ( Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, zDepth ) );
                break;
            // Any other value keeps the zero vector, so the object moves to the world origin.
            default:
                break;
        }
        // This sets the world position, not the local one, so a parented object lands on the same
        // screen spot whatever its parent.
        target.transform.position = screenPosition;
    }
}
