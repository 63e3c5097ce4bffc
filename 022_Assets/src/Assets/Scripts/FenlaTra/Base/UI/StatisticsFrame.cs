using UnityEngine;
using FenlaTra.MVVM.Data;
using FenlaTra.MVVM.ViewModel;
using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.View;
public class StatisticsFrame : MonoBehaviour
{
    public DisplayProgressView displayProgressView;

    // Start is called before the first frame update
    void Start()
    {
        displayProgressView.AttachViewModel(new PlayerProgressViewModel());
        displayProgressView.RefreshStatistics();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
