/*
 * Three optional string settings; each stays null unless something assigns it.
 */
namespace Net7.Models;

public class SettingDto
{
    public string? JWTKEY { get; set; }
    public string? SIADCOSRLID { get; set; }
    public string? PASSWORDSQL { get; set; }
}
