/*
 * UI factory contract: creates a UI by type string under a parent object and removes it by type.
 */
using ETModel;
using Google.Protobuf;
using UnityEngine;

namespace ETHotfix
{
    public interface IUIFactory
    {
        UI Create(Scene scene, string type, GameObject parent);
        void Remove(string type);
    }
}
