/// <summary>
/// Told by FFCrossPromotion once its images have loaded.
/// </summary>
public interface IFFCrossPromotionObserver
{
    void SetImage();
}
