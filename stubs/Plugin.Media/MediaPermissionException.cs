// Stand-in for Plugin.Media's MediaPermissionException (package Xam.Plugin.Media): raised when the
// camera or the gallery is refused. The host's TakePhotoHandler or PickPhotosHandler throws it
// when the user has not granted access; the app shows its Message.

namespace Plugin.Media.Abstractions
{
    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(string message)
            : base(message)
        {
        }
    }
}
