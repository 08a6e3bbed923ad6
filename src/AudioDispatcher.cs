/*
 * Listens for "AudioOperate" broadcasts and turns them into AudioManager playback. "AudioInvoke"
 * plays a sound at a fixed point, and "AudioFollow" plays one attached to a scene object looked up
 * by ID and domain. In both cases the audio database and group names come from the message extras.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Basics;
using SeldaDex.Services.Broadcast;
using SeldaDex.AudioManagement;
using SeldaDex.Utils;

public class AudioDispatcher : BaseObject
{
    protected override void OnStart()
    {
        BroadcastFilter filter = new BroadcastFilter(new string[] { "AudioOperate" });
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "AudioOperate")
        {
            string dbName = msg.GetStringExtra("AudioDatabaseName");
            string aggName = msg.GetStringExtra("AudioGroupName");

            // Content values other than the two handled here are ignored.
            if(msg.BroadcastContent == "AudioInvoke")
            {
                JsonVector2 position = msg.GetComplexExtra<JsonVector2>("AudioInvokePosition");

                // The 2D position is widened to 3D with z = 0, and a message with no position
                // plays at the world origin.
                if (position != null)
                    AudioManager.Instance.Play(dbName, aggName, (Vector3)(Vector2)position);
                else
                    AudioManager.Instance.Play(dbName, aggName, Vector3.zero);
            }
            else if(msg.BroadcastContent == "AudioFollow")
            {
                string targetId = msg.GetStringExtra("AudioFollowTargetID");
                string srcDomain = msg.GetStringExtra("AudioFollowTargetDomain");

                GameObject followTarget = ObjectManagement.FindGameObject(targetId, srcDomain);
                // If no object matches the ID and domain, nothing is played.
                if (followTarget != null)
                {
                    AudioManager.Instance.Play(dbName, aggName, followTarget.transform);
                }
            }


        }
    }

    
}
