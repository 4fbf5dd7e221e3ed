/*
 * Pairs two strings: an Actor value and the value it Follows.
 */
namespace LannoRio.Pellalix.Engine.Followers
{
    public class Follower
    {
        public string Actor { get; set; }

        public string Follows { get; set; }
    }
}
