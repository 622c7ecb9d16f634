/*
 * Holds the row of result icons: SetHide turns every icon off, and Initialize turns on the one at
 * the given index and passes it a character id.
 */
using UnityEngine;

namespace Game.Application
{
public class showIcons : MonoBehaviour
{
    // inspector-------------------
    public GameObject[] icons;
    // ----------------------------



    public void SetHide() {
        foreach( GameObject o in icons ) {
            o.SetActive( false );
        }
    }



    public void Initialize( int index, int charaId ) {
        icons[index].SetActive( true );
        icons[index].GetComponent<CharaICON3D>().Initialize( charaId );
    }
}
}
