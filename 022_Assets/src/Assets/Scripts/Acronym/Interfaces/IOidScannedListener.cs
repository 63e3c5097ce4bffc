/*
 * Receives each scanned oid as an unsigned integer through a single callback.
 */
namespace Acronym {
    public interface IOidScannedListener {
        void OnOidScanned(uint oid);
    }
}
