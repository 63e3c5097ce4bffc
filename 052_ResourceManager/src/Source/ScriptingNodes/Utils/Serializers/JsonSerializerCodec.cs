/*
 * Script serialization codec that converts values to and from JSON text through Utils.Json, with
 * Deserialize taking the target type explicitly.
 */
using CalmScript;
using UnityEngine;
using Utils;


namespace ResourceManager.ScriptingNodes.Serializers
{
    sealed class JsonSerializerCodec : ScriptSerializationCodec
    {
        public override object Deserialize(System.Type type, string text)
        {
            try
            {
                return Json.Deserialize(text, type, false);
            }
            catch (System.Exception e)
            {
                // Any error during deserialization is logged and turned into a null result instead
                // of being thrown to the caller, so callers must accept null for bad text.
                Debug.LogException(e);
                return null;
            }
        }

        public override string Serialize(object value)
        {
            return Json.Serialize(value, true);
        }
    }
}
