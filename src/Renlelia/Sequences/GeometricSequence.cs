/*
 * A Sequence in which each term is the previous one times Factor. The first term is kept as text
 * in the base class and as a Double copy filled by the BaseElement setter. ByElements works out
 * the ratio from a list of strings, and returns null if any item fails to parse or breaks that
 * ratio.
 */
using System;
using Renlelia.Types.Generics;

namespace Renlelia.Sequences
{
    public sealed class GeometricSequence:Sequence
    {
        private double baseElement;//дубликат
        /// <summary>
        /// Коэффициент
        /// </summary>
        public Double Factor { get; private set; }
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
            // Computes the term directly as first × Factor^index. For example, first 3 and factor
            // 2 at index 4 give 48.
            get { return (baseElement * Math.Pow(Factor, index)).ToString(); }
        }

        public GeometricSequence(Double baseElement)
            : base(baseElement.ToString())
        {
            this.Factor = 1;
            // The self-assignment runs the overriding setter, which fills the Double copy from the
            // stored text.
            BaseElement = BaseElement;
        }

        public GeometricSequence(Double baseElement, Double factor)
            : base(baseElement.ToString())
        {
            this.Factor = factor;
            BaseElement = BaseElement;
        }

        public static Sequence ByElements(String[] elements)
        {
            if (0 == elements.Length) return null;
            Double baseElement;
            if (!Double.TryParse(elements[0], out baseElement)) return null;
            // A single item gives a constant sequence with factor 1.
            if (1 == elements.Length) return new GeometricSequence(baseElement);
            Double anext;
            if (!Double.TryParse(elements[1], out anext)) return null;
            Double q = anext / baseElement;
            baseElement = anext;
            for (Int32 i = 2; i < elements.Length; ++i)
            {
                if (!Double.TryParse(elements[i], out anext)) return null;
                // Ratios are compared exactly, each item divided by the one before it.
                if ((anext / baseElement) != q) return null;
                baseElement = anext;
            }
            return new GeometricSequence(Double.Parse(elements[0]), q);
        }
    }
}
