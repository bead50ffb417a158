/*
 * Shows loaded banner textures in one slot, moving to the next every CycleTime seconds and
 * wrapping to the first; with no banners it logs an error and destroys itself.
 */
using System.Collections.Generic;
using pie.IO;
using UnityEngine;
using UnityEngine.UI;

public class BannerUI : MonoBehaviour
{
    private List<Texture2D> bannerImages;

    public RawImage BannerSlot;
    public Button BannerButton;

    private int currentBanner;
    private float currentTime;
    public float CycleTime = 5f;

    private void Start()
    {
        BannerButton.onClick.AddListener(ClickBanner);

        bannerImages = ResourceLoader.LoadBanners();

        // Returns before index 0 is read from an empty list.
        if (bannerImages.Count == 0)
        {
            Debug.LogError("No banners could be found!");
            Destroy(gameObject);
            return;
        }

        currentBanner = 0;
        currentTime = CycleTime;
        BannerSlot.texture = bannerImages[currentBanner];
    }

    private void Update()
    {
        // Counts down and resets after each switch, so with CycleTime 5 each banner stays about
        // five seconds.
        currentTime -= Time.deltaTime;
        if (currentTime < 0f)
        {
            CycleBanner();
            currentTime = CycleTime;
        }
    }

    private void CycleBanner()
    {
        currentBanner++;
        // Wraps past the last banner: with three banners the index runs 0, 1, 2, 0.
        if (currentBanner == bannerImages.Count)
        {
            currentBanner = 0;
        }
        BannerSlot.texture = bannerImages[currentBanner];
    }

    public void ClickBanner()
    {
    }
}
