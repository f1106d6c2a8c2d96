/*
 * Pairs a profile status id with its display name.
 */
namespace DorneVik.Models
{
    public class ProfileStatus
    {
        public int ProfileStatusId { get; set; }
        public string Name { get; set; }
    }
}
