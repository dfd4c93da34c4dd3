/*
 * Turns string results into bool callbacks: each of the three handlers treats exactly "0" as
 * success and anything else as failure, then calls its matching action if one is assigned.
 */
using UnityEngine;
using System;

public class AndroidMsg : MonoBehaviour {

    public Action<bool> buysuccess;
    public Action<bool> wxsharesuccess;
    public Action<bool> exitgame;

    public void PaySuccess(string msg)
    {
        // msg must not be null, since Equals is called on it; "00" or " 0" count as failure.
        if(msg.Equals("0"))
        {
            if(buysuccess != null)
            { buysuccess(true); }
        }
        else
        {
            if( buysuccess != null)
            { buysuccess(false); }
        }
    }

    public void ExitGame(string msg)
    {
        if(msg.Equals("0"))
        {
            if(exitgame != null)
            { exitgame(true); }
        }
        else
        {
            if( exitgame != null)
            { exitgame(false); }
        }
    }

    public void WXShareSuccess(string msg)
    {
        if(msg.Equals("0"))
        {
            if(wxsharesuccess != null)
            { wxsharesuccess(true); }
        }
        else
        {
            if( wxsharesuccess != null)
            { wxsharesuccess(false); }
        }  
    }
}
