/*
 * Holds only the DisableScope enum, whose two values are OnDevice and Always.
 */
namespace Acronym
{
    public enum DisableScope { OnDevice, Always }
}
