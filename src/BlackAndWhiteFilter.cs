using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]

public class BlackAndWhiteFilter : MonoBehaviour {

	// The material used in conjunction with the Image Effect shader in GPU.
	private static Material material;
	
	void Start ()
	{
		// Loaded once from Resources and shared by every filtered Image.
		if( material == null)
		{
			material = (Material) Resources.Load ("SpriteBlackAndWhite", typeof(Material));
		}
		
		Image image = GetComponent<Image> ();

        image.material = material;
			
	}

}
