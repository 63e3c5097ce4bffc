/*
 * Exposes the width, height and Camera that a render-texture user needs.
 */
using UnityEngine;

namespace Acronym {
    public interface IRenderTextureClient {
        int Width { get; }
        int Height { get; }
        Camera Camera { get; }
    }
}
