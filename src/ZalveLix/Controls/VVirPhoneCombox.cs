/*
 * Setting Phones sets the member names before DataSource, so each row is built with the diskName
 * text and the id value.
 */
using System.Collections.Generic;
using ZalveLix.Models;

namespace ZalveLix.Controls;

/// <summary>云手机下拉选择（VComboBox 显示云手机名称，Selected 事件的 Value 为 CloudPhoneModel）</summary>
public class VVirPhoneCombox : VComboBox
{
    private IEnumerable<CloudPhoneModel> phones;

    public IEnumerable<CloudPhoneModel> Phones
    {
        get => phones;
        set
        {
            phones = value;
            DisplayName = "diskName";
            DisplayValue = "id";
            DataSource = value;
        }
    }
}
