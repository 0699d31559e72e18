using System;

[Serializable]
public class HeroPriceConfig
{
    /// <summary>
    /// The hero type.
    /// </summary>
    public HeroType HeroType;

    /// <summary>
    /// MCoin price
    /// </summary>
    public int McoinPrice;

    /// <summary>
    /// Rating price
    /// </summary>
    public int RatingPrice;

    /// <summary>
    /// Initializes a new instance of the <see cref="HeroPriceConfig"/> class.
    /// </summary>
    public HeroPriceConfig()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HeroPriceConfig"/> class.
    /// </summary>
    /// <param name="heroType">Hero type</param>
    /// <param name="mcoinPrice">MCoin price</param>
    /// <param name="ratingPrice">Rating price</param>
    public HeroPriceConfig(HeroType heroType, int mcoinPrice, int ratingPrice)
    {
        HeroType = heroType;
        McoinPrice = mcoinPrice;
        RatingPrice = ratingPrice;
    }
}
