namespace DorneVik.Models
{
    /// <summary>
    /// A profile photo as raw bytes; JSON carries the bytes as base64.
    /// </summary>
    public class PhotoDto
    {
        public byte[] ImageBytes { get; set; }
    }

    /// <summary>
    /// A photo whose bytes are already a base64 string, as the profile edit sends it.
    /// </summary>
    public class PhotoBase64Dto
    {
        public string ImageBytes { get; set; }
    }

    /// <summary>
    /// The picture of the member's identity document.
    /// </summary>
    public class VerificationIDDto
    {
        public byte[] ImageBytes { get; set; }
    }
}
