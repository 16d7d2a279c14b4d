/*
 * Defines an attribute that takes a string argument but keeps nothing from it.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace ChatShopeeCoId
{
    internal class ChatShopeeAttribute : Attribute
    {
        public ChatShopeeAttribute(string value)
        { }
    }
}
