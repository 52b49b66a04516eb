/*
 * Event data carrying an operation category and a data category, both fixed at construction and
 * exposed as public read-only fields.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public class NavigationEventArgs : EventArgs
    {
        public readonly OperationCategory operation;

        public readonly DataCategory data;

        public NavigationEventArgs(OperationCategory operationCategory, DataCategory dataCategory)
        {
            operation = operationCategory;
            data = dataCategory;
        }
    }
}
