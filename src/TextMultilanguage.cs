/*
 * Sets the attached Text to the LanguageManager string for the key at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMultilanguage : MonoBehaviour {

    public string key;	
    
    
    void  Start (){
      
        this.GetComponent<Text>().text = LanguageManager.Get(key);

    }
   
}
