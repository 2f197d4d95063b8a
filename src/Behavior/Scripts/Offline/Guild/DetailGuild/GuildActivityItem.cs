/*
 * Shows one guild activity entry once its loading task completes, with a loading indicator visible
 * while awaiting. The latest model passed to SetData is remembered, so an earlier call whose task
 * completes later leaves the labels alone.
 */
using System;
using UnityEngine;
using TMPro;

public class GuildActivityItem : MonoBehaviour
{
    [SerializeField] private TMP_Text textActivity;
    [SerializeField] private TMP_Text textTime;
    [SerializeField] private GameObject loadingObject;
    private GuildActivityModel currentModel;

    public async void SetData(GuildActivityModel model)
    {
        currentModel = model;
        try
        {
            loadingObject.gameObject.SetActive(true);
            var modelTask = await model.modelTask;
            // A newer SetData call replaced the model during the await, so this result is stale
            // and the labels are left for the newer call.
            if (currentModel != model) return;
            textActivity.text = modelTask.text;
            textTime.text = modelTask.date.ToShortDateString() + " " + modelTask.date.ToShortTimeString();
            loadingObject.gameObject.SetActive(false);
        }
        catch (Exception err)
        {
            loadingObject.gameObject.SetActive(false);
            Debug.LogError(err);
        }
    }
}
