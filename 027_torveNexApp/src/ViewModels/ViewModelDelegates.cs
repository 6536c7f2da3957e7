/*
 * Four callback types: a parameterless close notice, a date list, a global lighting flag, and a
 * load result.
 */
using System;
using System.Collections.Generic;

namespace torveNex.App.ViewModels
{
    public delegate void CloseEventArgs();

    public delegate void GetDateTimeCallBackFunc(List<DateTime> dateTimes);

    public delegate void IsEnableGlobalLightingChanged(bool IsEnableGlobalLighting);

    public delegate void LoadEffect(bool Result);
}
