/*
 * Declares an interface with no members, so it requires nothing of implementers.
 */
namespace Net7.Services.Interfaces;

public interface IBaseServices
{
}
