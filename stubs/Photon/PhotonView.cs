// Stand-in for Photon PUN's PhotonView: RPC by method name; targets that include this client run it here at once.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
        {
            Engine.SendMessage(gameObject, methodName, parameters);
        }
    }
}
