/*
 * In-process quest widget that reuses the non-complete quest widget's behaviour unchanged.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class QuestInProcessWidgetHandler : QuestNonCompleteWidgetHandler {
}
