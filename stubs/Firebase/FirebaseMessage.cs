// Plain stand-in of Firebase.Messaging.FirebaseMessage, written for this project; not Firebase's code. Only the type is used.
namespace Firebase.Messaging
{
    public class FirebaseMessage { }
}
