using UnityEngine;

namespace WelveTro.Assets
{
    /// <summary>
    /// The AssetLoadConvertDelegate is responsible for converting the loaded asset into something else. 
    /// </summary>
    internal delegate Object AssetLoadConvertDelegate(Object asset);
}
