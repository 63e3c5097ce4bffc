/*
 * Creates one PlayerRewardViewModel in Start and attaches it to every assigned RewardWaterView,
 * then detaches that same instance from each view in OnDestroy.
 */
using UnityEngine;
using FenlaTra.MVVM.Data;
using FenlaTra.MVVM.ViewModel;
using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.View;

public class RewardFrame : MonoBehaviour
{
    private PlayerRewardViewModel playerRewardViewModel;
    public RewardWaterView[] rewardWaterViews;
    void Start()
    {
        playerRewardViewModel = new PlayerRewardViewModel();

        foreach (var view in rewardWaterViews)
        {
            if (playerRewardViewModel != null)
                view.AttachViewModel(playerRewardViewModel);
        }
    }
    private void OnDestroy()
    {
        foreach (var view in rewardWaterViews)
        {
            // If Start never ran, the field is still null and no view is detached.
            if (playerRewardViewModel != null)
                view.DetachViewModel(playerRewardViewModel);
        }
    }
}
