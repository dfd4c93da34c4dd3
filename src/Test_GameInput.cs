/*
 * Polls the keyboard each frame when enabled and not on Android, and reports key presses through
 * static actions that other code assigns. Each action holds whatever delegate was last assigned,
 * and Clean resets the gameplay ones between uses.
 */
using UnityEngine;
using System;

public class Test_GameInput : MonoBehaviour {

    public bool enable = true;

    /// <summary>
    /// Each is a single delegate: assigning with = replaces the earlier subscriber, while += keeps
    /// both.
    /// </summary>
    public static Action input_a = null;
    public static Action input_d = null;
    public static Action inputup_a = null;
    public static Action inputup_w = null;
    public static Action inputup_s = null;
    public static Action inputup_d = null;
    public static Action inputdown_a = null;
    public static Action inputdown_d = null;
    public static Action inputdown_space = null;
    public static Action input_space = null;
    public static Action inputup_space = null;

    /// <summary>
    /// The help_ actions fire on the same key-ups as the plain ones, after them, and Clean leaves
    /// them set.
    /// </summary>
    public static Action help_inputup_w = null;
    public static Action help_inputup_d = null;
    public static Action help_inputup_a = null;
    public static Action help_inputup_s = null;

    public static void Clean()
    {
        input_a = null;
        input_d = null;
        inputup_a = null;
        inputup_w = null;
        inputup_s = null;
        inputup_d = null;
        inputdown_a = null;
        inputdown_d = null;
        inputup_space = null;
        inputdown_space = null;
        input_space = null;
    }

    void Update()
    {
        // Disabling the component or running on Android stops every callback here.
        if(!enable || Application.platform == RuntimePlatform.Android)
        { return ; }

        // Every key-up among A, W, S and D is handled, in that order, so two released in the same
        // frame are both reported.
        if ( Input.GetKeyUp(KeyCode.A) )
        { 
            if(inputup_a != null)
            { inputup_a(); }
            if(help_inputup_a != null)
            { help_inputup_a(); }
        }
        if(Input.GetKeyUp(KeyCode.W))
        {
            if(inputup_w != null)
            { inputup_w(); }
            if(help_inputup_w != null)
            { help_inputup_w(); }
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            if(inputup_s != null)
            { inputup_s(); }
            if(help_inputup_s != null)
            { help_inputup_s(); }
        }
        if (Input.GetKeyUp(KeyCode.D) )
        {
            if(inputup_d != null)
            { inputup_d(); }
            if(help_inputup_d != null)
            { help_inputup_d(); }
        }


        // Because of the else-if, if A and D go down in the same frame only A is reported.
        if ( Input.GetKeyDown(KeyCode.A) )
        {
            if (inputdown_a != null)
            { inputdown_a(); }
        }
        else if ( Input.GetKeyDown(KeyCode.D) )
        { 
            if (inputdown_d != null)
            { inputdown_d(); }
        }
       
       

        // Holding both A and D reports only A, each frame.
        if ( Input.GetKey(KeyCode.A))
        { if (input_a != null)
          { input_a(); }
        }
        else if( Input.GetKey(KeyCode.D) )
        { if(input_d != null)
         { input_d(); }
        }

        // Space is checked held, then up, then down, each independently, so on the press frame
        // held is reported before down.
        if( Input.GetKey(KeyCode.Space) )
        { if(input_space != null)
          {input_space(); }
        }
        if( Input.GetKeyUp(KeyCode.Space) )
        { if(inputup_space != null)
          { inputup_space(); }
        }
        if( Input.GetKeyDown(KeyCode.Space) )
        { if(inputdown_space != null)
          { inputdown_space(); }
        }

    }
}
