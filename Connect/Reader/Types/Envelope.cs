/*
 * Holds a readable's envelope image location and its front page width in meters.
 */
namespace Connect.Reader.Types
{
    public struct Envelope
    {
        public string ImageURL;
        public float FrontPageWidthInMeters;
    }
}
