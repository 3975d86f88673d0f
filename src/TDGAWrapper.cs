/*
 * Forwards game events such as charges, drop rewards, UI clicks, module events, network protos and
 * mission progress to the TalkingData analytics calls. Every method wraps its call in a try/catch
 * that logs only the exception message, so an analytics failure never reaches the caller. Event
 * names are built as formatted strings with a bracketed category prefix, and only OnUIShowHide and
 * OnEventProto attach key/value parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TDGAWrapper
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        try
        {
            TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnChargeSuccess(string orderId)
    {
        try
        {
            TDGAVirtualCurrency.OnChargeSuccess(orderId);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    /// <summary>
    /// A null list throws inside the try and is only logged.
    /// </summary>
    public static void OnDropReward(string from, List<garderel.vellabex.ProtoDrop> dps)
    {
        try
        {
            for (int i = 0; i < dps.Count; i++)
            {
                garderel.vellabex.ProtoDrop protoDrop = dps[i];
                // Drops with id 2 are reported as a currency reward of their raw count.
                if (protoDrop.id == 2)
                {
                    TDGAVirtualCurrency.OnReward((double)protoDrop.countOrRandSeed, "dp module " + from);
                }
                else if (protoDrop.id == 3)
                {
                    // Drops with id 3 are scaled by the server's diamondExchange value first, so a
                    // count of 5 with an exchange of 10 reports 50.
                    TDGAVirtualCurrency.OnReward((double)(protoDrop.countOrRandSeed * garderel.Global.serv.diamondExchange), "dp module " + from);
                }
                else
                {
                    // Every other id is sent as a plain event naming the item id, the source and
                    // the count.
                    TalkingDataGA.OnEvent(string.Format("dp module {1} : get item {0} count : {2} ", protoDrop.id, from, protoDrop.countOrRandSeed), null);
                }
            }
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    /// <summary>
    /// Shared static buffer, cleared at the start of each OnButtonClick call.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Reports the button's ancestor path between the button and its frame, leaving out both of
    /// them.
    /// </summary>
    public static void OnButtonClick(MonoBehaviour button, MonoBehaviour frame)
    {
        try
        {
            sb.Clear();
            Transform transform = button.transform.parent;
            // If the frame is not an ancestor of the button, the walk runs up to the scene root.
            while (transform != frame.transform && transform != null)
            {
                // Inserting the name and then '/' at the front yields "/name" for each ancestor,
                // so for Frame > Panel > Grid > Button the path becomes "/Grid", then
                // "/Panel/Grid", and the walk stops at Frame.
                sb.Insert(0, transform.name);
                sb.Insert(0, '/');
                transform = transform.parent;
            }
            TalkingDataGA.OnEvent(string.Format("[ui click] frame {0} : button {1}", frame.name, sb.ToString()), null);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnBuildingClick(string name)
    {
        try
        {
            TalkingDataGA.OnEvent(string.Format("[building] {0}", name), null);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnEventOt(string module, string sub, string explain = null)
    {
        try
        {
            // A null or empty explain leaves the ": explain" suffix off the event name.
            if (string.IsNullOrEmpty(explain))
            {
                TalkingDataGA.OnEvent(string.Format("[module] {0}+{1}", module, sub), null);
            }
            else
            {
                TalkingDataGA.OnEvent(string.Format("[module] {0}+{1} : {2}", module, sub, explain), null);
            }
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnUIShowHide(string frame, bool showhide)
    {
        try
        {
            TalkingDataGA.OnEvent(string.Format("[ui showhide] {0} showhide state : ", frame), new TDGAKV[]
            {
                new TDGAKV
                {
                    // The state is sent as 1 when shown and 0 when hidden.
                    key = "state",
                    value = (showhide ? 1 : 0)
                }
            });
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnEventProto(Type proto, string app, params TDGAKV[] sparam)
    {
        try
        {
            // Uses the proto type's short name, without namespace, as the event label.
            TalkingDataGA.OnEvent(string.Format("[net] {0}:{1}", proto.Name, app), sparam);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnMissionBegin(string missionId)
    {
        try
        {
            TDGAMission.OnBegin(missionId);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnMissionCompleted(string missionId)
    {
        try
        {
            TDGAMission.OnCompleted(missionId);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }

    public static void OnMissionFailed(string missionId, string reason)
    {
        try
        {
            TDGAMission.OnFailed(missionId, reason);
        }
        catch (Exception ex)
        {
            Util.Logger.Instance.Error(ex.Message, null);
        }
    }
}
