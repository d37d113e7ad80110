/*
 * Wraps an IGlobalData store so that some names act as read-only constants. At construction,
 * constant values are copied into the wrapper and also written into the wrapped store. After that,
 * reads of a constant name come from the wrapper, and writes to a constant name or to a name
 * starting with a protected prefix are silently dropped. Everything else passes through to the
 * wrapped store, and its value-change events are re-raised with the wrapper as sender.
 */
using System;
using System.Collections.Generic;
using PluginInterfaces.PluginHost.GlobalData;

namespace ProjectFramework.GlobalData
{
    public class GlobalVarsConstantsWrapper : IGlobalData
    {
        private readonly IGlobalData _globalVars;

        public GlobalVarsConstantsWrapper(IGlobalData globalVars,
            IDictionary<string, string> constantValues)
            : this(globalVars, constantValues, new List<string>())
        {
        }

        private readonly Dictionary<string, string> _constantValues = new Dictionary<string, string>();
        private readonly List<string> _constantPrefixes = new List<string>();

        public GlobalVarsConstantsWrapper(IGlobalData globalVars,
            IDictionary<string, string> constantValues, IEnumerable<string> constantPrefixes)
        {
            if (globalVars == null)
                throw new ArgumentNullException("globalVars");
            if (constantValues == null)
                throw new ArgumentNullException("constantValues");
            if (constantPrefixes == null)
                throw new ArgumentNullException("constantPrefixes");

            _globalVars = globalVars;

            foreach (var varAndValue in constantValues)
            {
                _constantValues.Add(varAndValue.Key, varAndValue.Value);
                // Written through so that code using the wrapped store directly also sees the
                // constant values.
                _globalVars[varAndValue.Key] = varAndValue.Value;
            }

            foreach (var constPrefix in constantPrefixes)
            {
                // Empty prefixes are skipped because every name starts with an empty string, which
                // would block all writes; duplicate prefixes are dropped.
                if (string.IsNullOrEmpty(constPrefix))
                    continue;
                if (_constantPrefixes.Contains(constPrefix))
                    continue;
                _constantPrefixes.Add(constPrefix);
            }

            _globalVars.ValueChanged += globalVarChanged;
        }

        private void globalVarChanged(IGlobalData sender, GlobalVariableValueChangedEventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }

        public event GlobalVariableValueChangedDelegate ValueChanged;

        public string[] GetNamesWithNonEmptyValue(string prefix)
        {
            var vars = new List<string>(_globalVars.GetNamesWithNonEmptyValue(prefix));
            // Constant names are added whatever the prefix argument is, so the result can include
            // names outside the requested prefix.
            foreach (var key in _constantValues.Keys)
            {
                if (!vars.Contains(key))
                    vars.Add(key);
            }
            return vars.ToArray();
        }

        public string this[string name]
        {
            get
            {
                // A null name throws ArgumentNullException from the dictionary lookup, here and in
                // the setter.
                if (_constantValues.ContainsKey(name))
                    return _constantValues[name];
                return _globalVars[name];
            }
            set
            {
                if (_constantValues.ContainsKey(name))
                    return;
                if (!string.IsNullOrEmpty(name))
                {
                    foreach (var prefix in _constantPrefixes)
                    {
                        // With prefix "sys.", setting "sys.user" is ignored, while setting "user"
                        // reaches the wrapped store.
                        if (name.StartsWith(prefix))
                            return;
                    }
                }
                _globalVars[name] = value;
            }
        }
    }
}
