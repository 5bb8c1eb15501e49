/*
 * Pairs a group id with its display order as an immutable record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone
{
	public record GroupOrderData(int GroupId, int Order);
}
