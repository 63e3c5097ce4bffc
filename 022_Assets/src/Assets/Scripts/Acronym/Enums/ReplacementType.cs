/*
 * Distinguishes an image replacement from a text replacement, with only these two values.
 */
namespace Acronym {
    public enum ReplacementType { Image, Text }
}
