using System.Collections.Generic;
using UnityEngine;

public class NightGenerator : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public List<PizzaStream> GenerateRandomPizzaStreamsOfAvaiableRecipes(int numberOfPizzas, int maxPizzaOnAStream) {
		int RemainingPizzas = numberOfPizzas;
		List<PizzaStream> pizzaStreams = new List<PizzaStream>();

		// Each stream takes at least one pizza, so numberOfPizzas iterations are always enough to
		// use up the total.
		for (int i = 0; i < numberOfPizzas; i++) {

			// The integer overload excludes the upper bound, so a stream draws 1 to
			// maxPizzaOnAStream pizzas before being capped at the remainder.
			int NumberOfPizzasInThisStream = Random.Range(1, maxPizzaOnAStream + 1);

			if (RemainingPizzas == 0) {
				break;
			} else if (RemainingPizzas - NumberOfPizzasInThisStream < 0) {
				NumberOfPizzasInThisStream = RemainingPizzas;
			}

			RemainingPizzas -= NumberOfPizzasInThisStream;

			PizzaStream stream = new PizzaStream(NumberOfPizzasInThisStream);
			for (int n = 0; n < NumberOfPizzasInThisStream; n++) {
				stream.Add(PlayerDataManager.Instance.GetRandomAvailableRecipe());
			}

			stream.Duration = stream.GetDifficulty(GameController.Instance.Configuration) * 2;

			pizzaStreams.Add(stream);
		}

		return pizzaStreams;
	}
}
