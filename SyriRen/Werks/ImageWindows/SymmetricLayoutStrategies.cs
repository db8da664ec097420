/*
 * Sixteen layout strategies, each with a parameterless constructor that only hands
 * SymmetricImagesLayoutStrategy one ImageLayoutStyle value, cast from an integer equal to the
 * image count in the class name (1 for One, up to 16 for Sixteen). No class here adds fields or
 * overrides, so all placement work rests in the base class. Choosing a symmetric layout therefore
 * means choosing one of these classes, and each instance's style is fixed when it is constructed.
 */
namespace SyriRen.Werks.ImageWindows
{
    public class SymmetricOneImageLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        /// <summary>
        /// The style is given as a cast integer rather than a named member, so the base class gets
        /// whatever ImageLayoutStyle member has value 1. If that enum were renumbered, this class
        /// would silently pick a different style with no compile error.
        /// </summary>
        public SymmetricOneImageLayoutStrategy()
            : base((ImageLayoutStyle)1)
        {
        }
    }

    public class SymmetricTwoImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricTwoImagesLayoutStrategy()
            : base((ImageLayoutStyle)2)
        {
        }
    }

    public class SymmetricThreeImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricThreeImagesLayoutStrategy()
            : base((ImageLayoutStyle)3)
        {
        }
    }

    public class SymmetricFourImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricFourImagesLayoutStrategy()
            : base((ImageLayoutStyle)4)
        {
        }
    }

    public class SymmetricFiveImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricFiveImagesLayoutStrategy()
            : base((ImageLayoutStyle)5)
        {
        }
    }

    /// <summary>
    /// The same pattern holds for every class in the file: the cast value must stay equal to the
    /// count in the class name, here 6, or the name and the chosen style no longer agree.
    /// </summary>
    public class SymmetricSixImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricSixImagesLayoutStrategy()
            : base((ImageLayoutStyle)6)
        {
        }
    }

    public class SymmetricSevenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricSevenImagesLayoutStrategy()
            : base((ImageLayoutStyle)7)
        {
        }
    }

    public class SymmetricEightImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricEightImagesLayoutStrategy()
            : base((ImageLayoutStyle)8)
        {
        }
    }

    public class SymmetricNineImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricNineImagesLayoutStrategy()
            : base((ImageLayoutStyle)9)
        {
        }
    }

    public class SymmetricTenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricTenImagesLayoutStrategy()
            : base((ImageLayoutStyle)10)
        {
        }
    }

    public class SymmetricElevenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricElevenImagesLayoutStrategy()
            : base((ImageLayoutStyle)11)
        {
        }
    }

    public class SymmetricTwelveImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricTwelveImagesLayoutStrategy()
            : base((ImageLayoutStyle)12)
        {
        }
    }

    public class SymmetricThirteenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricThirteenImagesLayoutStrategy()
            : base((ImageLayoutStyle)13)
        {
        }
    }

    public class SymmetricFourteenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricFourteenImagesLayoutStrategy()
            : base((ImageLayoutStyle)14)
        {
        }
    }

    public class SymmetricFifteenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        public SymmetricFifteenImagesLayoutStrategy()
            : base((ImageLayoutStyle)15)
        {
        }
    }

    public class SymmetricSixteenImagesLayoutStrategy : SymmetricImagesLayoutStrategy
    {
        /// <summary>
        /// Sixteen is the highest value passed in this file, so it is the largest symmetric layout
        /// these classes offer.
        /// </summary>
        public SymmetricSixteenImagesLayoutStrategy()
            : base((ImageLayoutStyle)16)
        {
        }
    }
}
