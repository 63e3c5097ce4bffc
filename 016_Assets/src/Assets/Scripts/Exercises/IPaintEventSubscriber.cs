/*
 * Contract for receiving a painted GameObject together with an integer paint-percentage value.
 */
using UnityEngine;

namespace Exercise {
    public interface IPaintEventSubscriber
    {
        void OnPaint(GameObject paintedObject, int paintPercentageData);
    }
}
