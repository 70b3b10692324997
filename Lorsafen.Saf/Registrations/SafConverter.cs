/*
 * Declares an empty SafConverter type that has no members or behaviour.
 */
namespace Lorsafen.Saf.Registrations
{
    public class SafConverter
        {
        }
}
