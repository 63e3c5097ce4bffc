/*
 * Lists the two page-curl modes, SinglePage and DoublePage.
 */
namespace Acronym {
    public enum PageCurlStyle { SinglePage, DoublePage };
}
