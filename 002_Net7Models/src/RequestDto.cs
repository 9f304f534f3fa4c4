/*
 * Input model checked through DataAnnotations validation.
 */
namespace Net7.Models;

using System.ComponentModel.DataAnnotations;

public class RequestDto
{
    /// <summary>
    /// Data is not a required member, so initializers may omit it; it then stays null and fails
    /// [Required] validation.
    /// </summary>
    [Required]
    public string Data { get; set; } = null!;

    [Required]
    public int Opcion { get; set; } = 0;

    [Required]
    public required string Sp { get; set; }
}
