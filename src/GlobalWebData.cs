/*
 * Keeps shared web session state in static fields and checks, as a MEC coroutine, that the
 * Velvavan host answers. LatentInit exits early when the device reports no network; otherwise it
 * sends a GET to the host. If that fails, it flips the HTTPS setting, waits one second and probes
 * once more, leaving the flipped value in place.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Quamelio
{
    public static class GlobalWebData
    {
        public static UserProfile userProfile;
        public static User user;
        public static QuoteData quoteData;
        public static OptionalItems optionalItems;
        public static BuildingDetails buildingDetails;
        
        
        public static bool isGuest;
        public static Type currentMenuType;
        public static UIStateData initalUIState = new UIStateData();

        public static List<UserQuote> userQuotes = new List<UserQuote>();


        public static IEnumerator<float> LatentInit()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                QuamelioLog.LogWarning("The internet is not reachable.");
                yield break;
            }

            // Only the onSuccess delegates, which capture this local, set it to true, so any
            // failed request leaves it false.
            bool hostIsReachable = false;
            CoroutineHandle request = QuamelioWeb.Request
            (
                QuamelioWeb.Verb.Get,
                VelvavanWeb.Host,
                onSuccess: delegate { hostIsReachable = true; }
            );
            yield return Timing.WaitUntilDone(request);
            QuamelioLog.LogWarning($"First request finished. Host is reachable is {hostIsReachable}.");
            if (!hostIsReachable)
            {
                // The second probe goes to the host over the other scheme; this value is not
                // restored even if that probe also fails.
                VelvavanWeb.UseHttps = !VelvavanWeb.UseHttps;
                QuamelioLog.LogWarning("Changed UseHttps to " + VelvavanWeb.UseHttps);
                yield return Timing.WaitForSeconds(1f);
                request = QuamelioWeb.Request
                (
                    QuamelioWeb.Verb.Get,
                    VelvavanWeb.Host,
                    onSuccess: delegate { hostIsReachable = true; }
                );
                yield return Timing.WaitUntilDone(request);
                QuamelioLog.LogWarning($"Second request finished. Host is reachable is {hostIsReachable}.");
            }

            if (!hostIsReachable)
            {
                QuamelioLog.LogError("The server is not reachable: " + VelvavanWeb.Host);
                yield break;
            }

            QuamelioLog.Log("Found server at: " + VelvavanWeb.Host);
            
            // Kills the coroutine Timing reports as current, ending this run once the host is
            // found.
            Timing.KillCoroutines(Timing.Instance.currentCoroutine);
        }
    }
}
