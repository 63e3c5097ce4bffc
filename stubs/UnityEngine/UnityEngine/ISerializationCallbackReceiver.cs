// Stand-in for Unity's ISerializationCallbackReceiver: the calls a component gets around its serialization.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
