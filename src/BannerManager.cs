using UnityEngine;

/// <summary>
/// Shows a banner from the prefab at Resources "Banner/" + BannerType. The banner outlives scene
/// loads, and a newer banner replaces the one on screen.
/// </summary>
public class BannerManager : MonoSingleton<BannerManager>
{
    Banner currentBanner;

    public Banner Open(BannerType type)
    {
        if (currentBanner)
        {
            Destroy(currentBanner.gameObject);
        }

        GameObject bannerObject = Instantiate(Resources.Load<GameObject>("Banner/" + type));
        DontDestroyOnLoad(bannerObject);
        currentBanner = bannerObject.GetComponent<Banner>();
        return currentBanner;
    }
}
