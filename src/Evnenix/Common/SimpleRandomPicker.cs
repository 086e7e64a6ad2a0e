using System.Collections.Generic;
using UnityEngine;

namespace Evnenix.Common
{
    /// <summary>
    /// Serializable simple random picker, with few math involved.
    /// </summary>
    [System.Serializable]
    public class SimpleRandomPicker<T>
    {
        /// <summary>
        /// Weighted picking is used only for the first min(sum of weights, 20) picks.
        /// </summary>
        private const int MaxOccorrencesCount = 20;
        private int _sumOfProbabilities;

        public SimpleRandomPicker()
        {
            ProbabilityList = new List<ProbabilityConf<T>>();
        }

        /// <summary>
        /// Gets the probability list.
        /// </summary>
        /// <value>The probability list.</value>
        public List<ProbabilityConf<T>> ProbabilityList { get; private set; }

        /// <summary>
        /// Gets the sum of probabilities.
        /// </summary>
        /// <value>The sum of probabilities.</value>
        public int SumOfProbabilities
        {
            get
            {
                // Cached on first nonzero sum; changes to the list after that are not reflected.
                if (_sumOfProbabilities > 0)
                {
                    return _sumOfProbabilities;
                }

                foreach (ProbabilityConf<T> conf in ProbabilityList)
                {
                    _sumOfProbabilities += conf.Probability;
                }

                return _sumOfProbabilities;
            }
        }

        /// <summary>
        /// Gets a random element from the list of configurations. The probability is defined by 
        /// an attribute located in each element.
        /// </summary>
        public T GetRandomElement()
        {
            ProbabilityConf<T> result;
            // Later picks use frequency-corrected weights so observed counts drift back to the
            // weights.
            if(countOfOcorrences <= SumOfProbabilities && countOfOcorrences <= MaxOccorrencesCount)
            {
                result = GetFromStaticDefinition();
            }
            else
            {
                result = GetFromDynamicOcorrences();
            }

            result.Ocorrences += 1;
            countOfOcorrences++;

            return result.Element;
        }

        private ProbabilityConf<T> GetFromStaticDefinition()
        {
            // Integer draw in [0, sum); e.g. weights 1 and 3 give 0 to the first item and 1..3 to
            // the second.
            var randomIndex = Random.Range(0, SumOfProbabilities);
            var currentIndex = 0;
            foreach (var probConfig in ProbabilityList)
            {
                currentIndex += probConfig.Probability;
                if (randomIndex < currentIndex)
                {
                    return probConfig;
                }
            }

            // Reached only if weights sum to less than the draw; falls back to the last entry.
            return ProbabilityList[ProbabilityList.Count - 1];
        }

        private int countOfOcorrences;

        private ProbabilityConf<T> GetFromDynamicOcorrences()
        {
            UpdateDynamicProbabilityList();

            float randomIndex = Random.value;
            float currentIndex = 0.0f;
            foreach (var probConfig in ProbabilityList)
            {
                currentIndex += probConfig.DynamicProbability;
                if (randomIndex < currentIndex)
                {
                    return probConfig;
                }
            }

            return ProbabilityList[ProbabilityList.Count - 1];
        }

        private void UpdateDynamicProbabilityList()
        {
            foreach (var probConfig in ProbabilityList)
            {
                // Each element's dynamic weight is its share minus its over-representation.
                var staticProb = ((float)probConfig.Probability / (float)SumOfProbabilities);
                var dynamicOcorrencesProb = ((float)probConfig.Ocorrences / (float)countOfOcorrences);

                var diff = dynamicOcorrencesProb - staticProb;
                // E.g. share 0.25 seen 0.40 of the time gives 0.25 - 0.15 = 0.10.
                var dynamicProb = staticProb - diff;

                probConfig.DynamicProbability = dynamicProb;
            }
        }

        /// <summary>
        /// Probability conf.
        /// </summary>
        [System.Serializable]
        public class ProbabilityConf<Y>
        {
            public ProbabilityConf(Y element, int probability) : this(element, probability, 0)
            {
            }

            public ProbabilityConf(Y element, int probability, int ocorrences)
            {
                Element = element;
                Probability = probability;
                Ocorrences = ocorrences;
            }

            /// <summary>
            /// The element to be selected
            /// </summary>
            public Y Element;

            /// <summary>
            /// The static probability of choosing this element.
            /// NOTE: this will have effect only at the start of the game session or whenever the session is bellow a threshold 
            /// from sum to make the ocorrences count.
            /// </summary>
            public int Probability;

            /// <summary>
            /// Ocorrences of this item. Increased by the SRP class itself.
            /// </summary>
            internal int Ocorrences;

            /// <summary>
            /// Dynamic Probability is like an inverted proportional probability to ocurrences. The more we see this element, the less likely we're going to see it again.
            /// </summary>
            /// <remarks>
            /// Set by the SRP class only.
            /// </remarks>
            internal float DynamicProbability;
        }
    }
}
