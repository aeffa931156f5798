/*
 * A Sequence in which each term is the sum of the two before it, built from its first two terms.
 * The first term is stored as text in the base class and mirrored as a Double by the BaseElement
 * setter. The indexer steps the pair forward index times. ByElements checks that a list of strings
 * follows the rule and builds the sequence from its first two items, or returns null.
 */
using System;
using Renlelia.Types.Generics;

namespace Renlelia.Sequences
{
    public sealed class FibonacciSequence:Sequence
    {
        private double baseElement;//дубликат
        /// <summary>
        /// Второй элемент последоватьльности
        /// </summary>
        public Double Second { get; private set; }

        public FibonacciSequence(Double baseElement, Double secondElement) : base(baseElement.ToString())
        {
            Second = secondElement;
            // Assigning the property to itself reads the text back through the getter and runs the
            // overriding setter. That setter parses the text into the Double copy the indexer
            // uses.
            BaseElement = BaseElement;
        }

        public override String BaseElement
        {
            get
            {
                return base.BaseElement;
            }
            protected set
            {
                baseElement = Double.Parse(value);
                base.BaseElement = value;
            }
        }

        public override String this[Int32 index]
        {
            get
            {
                Double f2 = baseElement;
                Double f1 = Second;
                Double ret = f2;
                // Index 0, or any negative index, returns the first term, and index 1 returns the
                // second. With terms 2 and 3, index 2 gives 5 and index 3 gives 8. The next line
                // moves the old f1 into f2 by subtraction.
                for (Int32 i = 0; i < index; ++i)
                {
                    ret = f1;
                    f1 = f2 + f1;
                    f2 = f1 - f2;
                }
                return ret.ToString();
            }
        }

        public static Sequence ByElements(String[] elements)
        {
            // Null or fewer than two items give null.
            if (1 >= elements.Length) return null;

            Double baseElement;
            Double el;
            if (!Double.TryParse(elements[0], out baseElement))
            {
                return null;
            }
            if (!Double.TryParse(elements[1], out el))
            {
                return null;
            }
            if (2 != elements.Length)
            {
                for (Int32 i = 2; i < elements.Length; ++i)
                {
                    Double ne = 0;
                    if (!Double.TryParse(elements[i], out ne))
                    {
                        return null;
                    }
                    // Doubles are compared exactly: each later item must equal the sum of the two
                    // items before it, for example "1","2","3","5".
                    if (ne != (el + baseElement))
                    {
                        return null;
                    }
                    baseElement = el;
                    el = ne;
                }
            }

            // The first two items are parsed again, because the loop has overwritten both locals.
            return new FibonacciSequence(Double.Parse(elements[0]), Double.Parse(elements[1]));
        }
    }
}
