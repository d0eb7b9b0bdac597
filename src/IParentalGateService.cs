/*
 * The parental gate: before an action meant for adults (store pages, purchases, links) the gate
 * asks a question a small child can't answer. onOk runs after the right answer; onCancel after a
 * wrong answer or a cancel. Each callback gets the gate's behaviour.
 */
using System;
using UnityEngine;

public interface IParentalGateService
{
	void CreateUIView(Action<MonoBehaviour> onOk, Action<MonoBehaviour> onCancel = null);
}
