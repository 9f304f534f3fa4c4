/*
 * Declares a repository interface with no members, so nothing is required here.
 */
namespace Net7.Repository.Interfaces;

public interface IBaseRepository
{
}
