/*
 * Drives a panel of 48 child images used as lamps that show a single digit from 0 to 9. Setting
 * Number stores the digit and calls UpdateLights. UpdateLights asks findLighting for one on/off
 * value per lamp and swaps each image between the LightOn and LightOff sprites. Lamps are matched
 * to the pattern in the order GetComponentsInChildren returns them.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberPanelController : MonoBehaviour {

    private UnityEngine.UI.Image[] childrenImages;
    public Sprite LightOn, LightOff;
    private int number;

    public int Number
    {
        set
        {
            // Values outside 0 to 9, and repeats of the current digit, are ignored, so the lamps
            // are redrawn only on a real change.
            if (value <= 9 && value >= 0 && value != number)
            {
                number = value;
                UpdateLights(); 
            }
          
        }

        get
        {
            return number;
        }

    }

    public void UpdateLights()
    {
        int[] lamps = findLighting(number);
        // Assumes at least 48 Image components under this object, since the pattern and the child
        // array are indexed together.
        for (int i = 0; i < 48; i++)
        {

            childrenImages[i].sprite = (lamps[i] == 1) ? LightOn : LightOff;
        }
    }

	// Use this for initialization
	void Awake () {
        childrenImages = GetComponentsInChildren<Image>();
        // Starting at -1, outside the accepted range, makes the first assignment of any digit,
        // including 0, redraw the lamps.
        number = -1;

    }

    int[] findLighting(int n)
    {
        // Out-of-range input returns this all-zero array, which turns every lamp off.
        int[] lamps = new int[48];
        if (n >= 0 && n <= 9)
        {
            // Exactly 48 entries, one per lamp in child order; a 1 lights that lamp for digit n
            // and a 0 leaves it off.
            int[] pattern = {
                (n!=7 && n != 5)? 0:1,//1
               (n==4 || n ==1)? 0:1,//2
               (n<=4 && n>=4)? 0:1,//3
               (n<=4 && n>=4)? 0:1,//4
               (n<=1 && n>=1)? 0:1,//5
             (n!=7 && n != 5)? 0:1,//6
               (n<=4 && n>=4 || n==1)? 0:1,//7
               (n<=4 && n>=4)? 0:1,//8
              (n!=1)? 0:1,//9
               (n!=1 && n != 4)? 0:1,//10
              (n==5 || n==1)? 0:1,//11
            (n<=5 && n>=4 || n==1)? 0:1,//12
               (n == 7 ||  n==4 || n==3 || n==1)? 0:1,//13
                (n == 7 || n==4|| n==3 || n==1)? 0:1,//14
               (n!=1 && n!=4)? 0:1,//15
               (n!=1 && n!=4)? 0:1,//16
              (n<= 6 && n>=5 || n==1)? 0:1,//17
               (n<=6 && n>=4 || n==1)? 0:1,//18
              (n!=9 && n!=6 && n!=5 && n!=0)? 0:1,//19
              (n<=3 && n!=0 || n==7)? 0:1, //20
              (n!=8 && n!=6 && n!=5 && n!=3 && n!=1)? 0:1,//21
              (n==2 || n==9 || n==0)? 0:1,//22
              (n==1)? 0:1,//23
              (n != 9 && n != 2 && n!=0)? 0:1,//24
              (n != 8 && n!=6 && n!=4 && n!=0)? 0:1,//25
               (n != 9 && n != 8 && n!=6 && n!=2 && n!=0)? 0:1,//26 
               (n != 9 && n != 2 && n!=1)? 0:1,//27
               (n != 9 && n != 7 && n!=4 && n !=2 && n !=1)? 0:1,//28
               (n==1)? 0:1,//29  
               (n == 7 || n == 4 || n==2 || n ==1)? 0:1,//30
               (n == 9  || n== 7 || n == 1)? 0:1,//31
               (n == 9 || n==7 || n == 1)? 0:1,//32
               (n != 7 && n != 4 && n != 1)? 0:1,//33
                 (n != 7 && n != 4 && n != 1)? 0:1,//34
                 (n == 7 || n == 2 || n == 1)? 0:1,//35
                (n == 7 || n == 2 || n == 1)? 0:1,//36
                (n == 7 || n == 4 || n == 1)? 0:1,//37
               (n == 7 || n == 4 || n == 1)? 0:1,//38
               (n != 7 && n != 1)? 0:1,//39
               (n != 7 && n != 4 && n != 1)? 0:1,//40
               (n == 7 || n == 2 || n == 1)? 0:1,//41
               (n == 7 || n == 4 || n == 2 || n==1)? 0:1,//42
              (n != 2)? 0:1,//43
              (n == 7 || n == 4)? 0:1,//44
               (n == 4)? 0:1,//45
               1,
               (n == 7)? 0:1,
               (n != 2)? 0:1

            };

            lamps = pattern;
        }


       
        return lamps;
    }

   

	
}
