/*
 * Records the first SecondMain to start in the static secondMain; the static started flag makes
 * every later Start return at once.
 */
using UnityEngine;
public class SecondMain : MonoBehaviour
{
    void Start()
    {
        if (started) { return; }
        started = true;
        if (!secondMain) { secondMain = this; }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public static SecondMain secondMain;
    public static bool started;
    public static GameObject obj;
}
