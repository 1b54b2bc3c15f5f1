/*
 * Popup that edits a tax NCM record bound to its form and saves it. On save it validates the
 * entity, stores it locally, writes one ICMS aliquot row per state listed by StateView, sends
 * everything to the API when mobile data is on, then marks the rows as synchronized. Finally it
 * raises CallbackEventHandlerTributeNCM and closes popups, with both steps depending on where the
 * popup was opened from.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model;
using _belleno.Model.Global;
using _belleno.Model.Fiscal;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpDetailNCM : ViewBasePopUp
	{
		private RepositoryTributeNCM _repository = new RepositoryTributeNCM();
		private RepositoryTributeNCMState _repositoryNCMState = new RepositoryTributeNCMState();

		protected TributeNCM _entity;
		protected Boolean _originList;

		public EventHandler<TributeNCM> CallbackEventHandlerTributeNCM;

		public PopUpDetailNCM(TributeNCM obj, Boolean originList = false)
		{
			this.InitializeComponent();

			this._entity = obj;
			this._originList = originList;
			// Width is the screen width minus 30 when opened from the list, otherwise minus 40; a
			// 400-wide screen gives 370 or 360.
			this.StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - (originList ? 30 : 40);

			// Because the form binds to _entity, user edits land directly on the object that save
			// validates and stores.
			this.BindingContext = this._entity;
		}

		private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
		{
			await this._animation.AnimateAsync(sender);

			//Impede o usuario de clicar novamente no botao
			if (this.ImageLoading.IsVisible == true)
				return;

			// The loading image's visibility doubles as the busy flag checked above.
			this.ImageLoading.IsVisible = true;
			this.LabelSave.IsVisible = false;

			await Task.Delay(500);

			var fluent = new TributeNCMFluentValidation();

			var resultFluent = fluent.Validate(this._entity);

			if (resultFluent.IsValid)
			{

				// For a new NCM, existing state rows under its id are deleted before the rows are
				// written again below.
				if (this._entity.New)
					this._repositoryNCMState.Delete(this._entity.TributeNCMId);

				this._repository.AddOrUpdate(this._entity, false);

				List<StateModel> state = new StateView().StateModel;

				this._entity.TributeNCMState = new List<TributeNCMState>();

				state.ForEach(gew =>
				{
					try
					{
						var checkExist = this._repositoryNCMState.GetAll();

						// The aliquot is read by reflection from a property named "Aliquot" plus
						// the state code, so a code X reads AliquotX.
						var property = this._entity.GetType().GetProperty(String.Format("Aliquot{0}", gew.Code));
						var value = property.GetValue(this._entity, null);

						var tributeNCM = new TributeNCMState()
						{
							CodeState = gew.Code,
							AliquotICMS = Convert.ToDecimal(value),
							New = true,
							Sync = true,
							TributeNCMId = this._entity.TributeNCMId
						};

						// A state row exists when this NCM already has one for the state code.
						if (!checkExist.Any(ew => ew.CodeState == gew.Code && ew.TributeNCMId == this._entity.TributeNCMId))
							this._repositoryNCMState.Add(tributeNCM, false);
						else
							this._repositoryNCMState.Update(tributeNCM, false);

						// Collecting the rows on the entity lets PutPostTributeNCM send them
						// together with the NCM.
						this._entity.TributeNCMState.Add(tributeNCM);
					}
					catch (Exception) { }
				});

				if (Session.Dashboard.MobileDataOn)
				{
					var serviceTributeNCM = new ServiceTributeNCMAndStateApi();

					// The returned entity replaces _entity; its Errors decide whether the sync
					// flags below are set.
					this._entity = await serviceTributeNCM.PutPostTributeNCM(this._entity);

					if (this._entity.Errors.Any())
					{
						await this._messages.Show("Ocorreu um erro ao cadastrar / atualizar os tributos. Tente novamente", true, ETypeAlert.Error, 1, true, false);

						this.ImageLoading.IsVisible = false;
						this.LabelSave.IsVisible = true;
						return;
					}

					this._repository.UpdateAlreadySynchronizedToWeb("tributeNCM", this._entity.TributeNCMId);

					this._repository.UpdateAlreadySynchronizedToWeb("tributeNCMState", "tributeNCMId", this._entity.TributeNCMId);
				}


				// From the list, the callback gets null and every popup closes; otherwise it gets
				// the saved entity and two popups are popped.
				if (this._originList)
				{
					CallbackEventHandlerTributeNCM?.Invoke(this, null);

					await PopupNavigation.Instance.PopAllAsync(true);
				}
				else
				{
					CallbackEventHandlerTributeNCM?.Invoke(this, this._entity);

					await PopupNavigation.Instance.PopAsync(true);
					await PopupNavigation.Instance.PopAsync(true);
				}

			}
			else
			{
				await this._messages.Show(resultFluent.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1, false, false);
			}

			// Reached after a successful save and after a validation failure, restoring the save
			// button.
			this.ImageLoading.IsVisible = false;
			this.LabelSave.IsVisible = true;
		}
	}
}
