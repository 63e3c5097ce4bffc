/*
 * When its static constructor runs, registers one shared JSON codec for ResourceFilterRules and
 * ResourceFilterRule, so script serialization can read and write those types. The Preserve
 * attribute keeps Unity code stripping from removing the class.
 */
using CalmScript;
using UnityEngine.Scripting;


namespace ResourceManager.ScriptingNodes
{
    [InitializeWithScript]
    [Preserve]
    static class SerializerHelper
    {
        private static Serializers.JsonSerializerCodec serializer;

        static SerializerHelper()
        {
            serializer = new Serializers.JsonSerializerCodec();
            // The same codec instance serves both types.
            ScriptSerializationCodec.RegisterCodec(typeof(Rules.ResourceFilterRules), serializer);
            ScriptSerializationCodec.RegisterCodec(typeof(Rules.ResourceFilterRule), serializer);
        }
    }
}
