using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Lançamento do pedido montado numa mesa ou comanda aberta.
///
/// Todo o lançamento — mesa da lista, mesa digitada (abre na hora), comanda nova,
/// 409 de corrida, recálculo do preço pelo oficial — vive aqui.
/// </summary>
public sealed partial class PizzaTableLaunchViewModel : ObservableObject
{
	private readonly AppServices _s;
	private readonly PizzeriaViewModel _owner;

	/// <summary>Uma por pedido: o reenvio (busy travou a rede no meio) é desduplicado.</summary>
	private readonly string _requestId = Guid.NewGuid().ToString();

	/// <summary>Contas abertas do tipo escolhido.</summary>
	public ObservableCollection<PizzaTableOption> Accounts { get; } = [];

	private IReadOnlyList<TableSummary> _all = [];
	private bool _tabs;

	public PizzaTableLaunchViewModel(AppServices s, PizzeriaViewModel owner)
	{
		_s = s;
		_owner = owner;
		CanTables = Allowed(s.Me, Route.Tables, "tables");
		CanTabs = Allowed(s.Me, Route.Tabs, "tabs");
		// Mesa primeiro se o garçom pode; senão a comanda.
		_tabs = !CanTables && CanTabs;
		_ = LoadAsync();
	}

	/// <summary>Rota aberta e módulo com permissão de ver.</summary>
	public static bool Allowed(MeInfo? me, Route route, string module) =>
		me is not null && Sections.CanOpen(me, route) && me.Level(module) >= PermissionLevel.View;

	/// <summary>Há alguma das duas contas (mesa ou comanda) em que lançar.</summary>
	public static bool Available(MeInfo? me) =>
		Allowed(me, Route.Tables, "tables") || Allowed(me, Route.Tabs, "tabs");

	/// <summary>Pode lançar na mesa (rota + módulo).</summary>
	public bool CanTables { get; }

	/// <summary>Pode lançar na comanda (rota + módulo).</summary>
	public bool CanTabs { get; }

	/// <summary>Só aparece o seletor se o garçom pode mexer nos dois tipos de conta.</summary>
	public bool ShowChooser => CanTables && CanTabs;

	/// <summary>Alterna mesa/comanda sem travar o diálogo: recarrega as abertas do tipo escolhido.</summary>
	public bool IsTabs
	{
		get => _tabs;
		set
		{
			// Switching is ignored while a request is running, so Service is not changed under an
			// in-flight launch.
			if (_tabs == value || Busy) return;
			// Sem permissão no tipo escolhido, nem alterna: a tela só mostra o permitido.
			if (value ? !CanTabs : !CanTables) return;
			_tabs = value;
			ConfirmNumber = null;
			Error = null;
			OnPropertyChanged(nameof(IsTabs));
			OnPropertyChanged(nameof(IsTables));
			OnPropertyChanged(nameof(Words));
			OnPropertyChanged(nameof(Title));
			OnPropertyChanged(nameof(EmptyText));
			_ = LoadAsync();
		}
	}

	public bool IsTables
	{
		get => !_tabs;
		set => IsTabs = !value;
	}

	public TableWords Words => TableWords.Of(_tabs);

	private TableService Service => _tabs ? _s.Tabs : _s.Tables;

	public string Title => _tabs ? "Lançar na comanda" : "Lançar na mesa";

	public string Summary => _owner.Pos.ItemsText + " · " + _owner.Pos.TotalText;

	public bool HasAccounts => Accounts.Count > 0;

	public string EmptyText => _tabs ? "Nenhuma comanda aberta. Use “Nova comanda”." : "Nenhuma mesa aberta. Digite o número da mesa.";

	/// <summary>Só dígitos, máx. 4.</summary>
	[ObservableProperty] [NotifyCanExecuteChangedFor(nameof(LaunchNumberCommand))] private string _number = "";

	partial void OnNumberChanged(string value)
	{
		var digits = Docs.OnlyDigits(value);
		if (digits.Length > 4) digits = digits.Substring(0, 4);
		// Reassigning Number re-enters this handler; on the second pass digits equals value, so
		// the recursion stops. For example, "12a345" becomes "1234".
		if (digits != value) Number = digits;
		// Editing the number cancels any pending open confirmation, since it referred to the old
		// number.
		ConfirmNumber = null;
	}

	/// <summary>Nº digitado, válido (1–9999).</summary>
	private int? Parsed => int.TryParse(_number, System.Globalization.NumberStyles.None,
		System.Globalization.CultureInfo.InvariantCulture, out var n) && n is >= 1 and <= Tables.MaxNumber ? n : null;

	/// <summary>Com número: estado de confirmação antes de abrir a mesa.</summary>
	[ObservableProperty] [NotifyPropertyChangedFor(nameof(Confirming), nameof(ConfirmText))]
	public partial int? ConfirmNumber { get; private set; }

	public bool Confirming => ConfirmNumber is not null;

	public string ConfirmText => ConfirmNumber is { } n
		? $"A mesa {n} não está aberta. Abrir a mesa {n} (garçom: você) e lançar o pedido?"
		: "";

	[ObservableProperty] [NotifyCanExecuteChangedFor(nameof(LaunchNumberCommand), nameof(NewTabCommand), nameof(OpenAndLaunchCommand))]
	public partial bool Busy { get; private set; }

	[ObservableProperty] public partial string? Error { get; private set; }

	/// <summary>Com sucesso: conta, nº e se é comanda — só mostra a mensagem.</summary>
	[ObservableProperty] [NotifyPropertyChangedFor(nameof(IsDone), nameof(DoneText), nameof(OpenAccountText))]
	public partial (string Id, int Number, bool Tab)? Done { get; private set; }

	public bool IsDone => Done is not null;

	public string DoneText => Done is { } d ? PizzaTableLaunch.LaunchedText(d.Tab, d.Number) : "";

	/// <summary>Texto do botão que abre a conta lançada.</summary>
	public string OpenAccountText => Done is { Tab: true } ? "Abrir a comanda" : "Abrir a mesa";

	private async Task LoadAsync()
	{
		var tabs = _tabs;
		try
		{
			var live = await Service.LiveAsync();
			// The account type is captured before the await; if the user switches between table
			// and tab meanwhile, this result is dropped and the load started by the switch fills
			// the list instead.
			if (tabs != _tabs) return; // trocou no meio: a lista certa chega pela outra carga
			_all = live.Accounts;
			Accounts.Clear();
			foreach (var a in PizzaTableLaunch.Open(live.Accounts))
			{
				// The id and number are copied per option, so each command launches into its own
				// account.
				var accountId = a.Id;
				var number = a.TableNumber;
				Accounts.Add(new PizzaTableOption(a, new AsyncRelayCommand(() => LaunchAsync(accountId, number))));
			}
		}
		catch (ApiException e) { if (tabs == _tabs) Error = Words.Error(e); }
		// This is raised on both success and API error, so the empty text reflects the list's
		// current state.
		OnPropertyChanged(nameof(HasAccounts));
	}

	private bool CanLaunchNumber() => !Busy && Parsed is not null;

	/// <summary>Abre a mesa digitada (mostrando a confirmação antes, se ainda for o caso) ou lança nela.</summary>
	[RelayCommand(CanExecute = nameof(CanLaunchNumber))]
	private async Task LaunchNumberAsync()
	{
		// An empty number, 0 or a value over 9999 is ignored; NumberStyles.None also rejects signs
		// and spaces.
		if (Parsed is not { } n) return;
		Error = null;
		// The list is reloaded before the lookup, so a table another waiter opened moments ago is
		// found as Valid instead of prompting to open it again.
		await LoadAsync(); // o disponível pode mudar: outro garçom acabou de abrir esta mesa
		var (target, found) = PizzaTableLaunch.Find(_all, n);
		switch (target)
		{
			case PizzaTableTarget.Existing: await LaunchAsync(found!.Id, n); break;
			// Em pré-conta o servidor bloqueia o lançamento; não adianta perguntar.
			case PizzaTableTarget.Locked: Error = $"A mesa {n} está em pré-conta (bloqueada para lançamentos). Peça ao caixa para reabrir ou escolha outra."; break;
			// Any other result is treated as not open, and the user is asked to confirm before the
			// table is opened.
			default: ConfirmNumber = n; break;
		}
	}

	/// <summary>Enter no teclado numérico: a mesma coisa que o botão, nos dois estados.</summary>
	[RelayCommand]
	private Task EnterNumberAsync() => Confirming ? OpenAndLaunchAsync() : LaunchNumberAsync();

	private bool CanOpenAndLaunch() => !Busy;

	/// <summary>Aceitou abrir a mesa do número digitado: abre (garçom da conta: você) e lança o trecho nela.</summary>
	[RelayCommand(CanExecute = nameof(CanOpenAndLaunch))]
	private async Task OpenAndLaunchAsync()
	{
		if (ConfirmNumber is not { } n || !Ready()) return;
		Busy = true;
		Error = null;
		try
		{
			var opened = _tabs ? await Service.OpenTabAsync(true, 1, tabNumber: n) : await Service.OpenAsync(n, 1);
			ConfirmNumber = null;
			// Busy must be cleared before LaunchAsync, because LaunchAsync returns without doing
			// anything while Busy is true.
			Busy = false;
			await LaunchAsync(opened.Id, opened.TableNumber);
		}
		catch (ApiException e)
		{
			Error = e.Code == "table_busy"
				? $"A mesa {n} acabou de ser aberta por outra pessoa. Escolha na lista."
				: Words.Error(e);
			// On failure the confirmation is dropped and the list is refreshed, so a table opened
			// by someone else shows up to pick.
			ConfirmNumber = null;
			await LoadAsync();
		}
		finally { Busy = false; }
	}

	[RelayCommand]
	private void BackFromConfirm() => ConfirmNumber = null;

	private bool CanNewTab() => !Busy;

	/// <summary>Abre uma comanda nova (número atribuído pela loja) e lança o pedido nela.</summary>
	[RelayCommand(CanExecute = nameof(CanNewTab))]
	private async Task NewTabAsync()
	{
		if (!Ready()) return;
		Busy = true;
		Error = null;
		try
		{
			var opened = await _s.Tabs.OpenTabAsync(true, 1);
			// Busy is cleared here for the same reason: otherwise LaunchAsync would see Busy and
			// skip the launch.
			Busy = false;
			await LaunchAsync(opened.Id, opened.TableNumber);
		}
		catch (ApiException e)
		{
			Error = e.Code == "invalid_body"
				? "A loja escolhe o número da comanda na hora: abra a comanda na tela Comandas e lance nela."
				: TableWords.Comandas.Error(e);
		}
		finally { Busy = false; }
	}

	private bool Ready()
	{
		// The cart is validated before a table or tab is opened, so nothing is opened for an order
		// that could not be launched anyway.
		var plan = PizzaTableLaunch.Items(_owner.Pos.CartLines, _owner.Pos.SaleDiscountCents);
		if (plan.Problem is not { } msg) return true;
		Error = msg;
		return false;
	}

	/// <summary>Lança o trecho em <paramref name="accountId"/>; com sucesso preenche o <see cref="Done"/>.</summary>
	private async Task LaunchAsync(string accountId, int number)
	{
		// This guards against a second launch while one is in flight, for example a double tap on
		// a list option.
		if (Busy) return;
		var plan = PizzaTableLaunch.Items(_owner.Pos.CartLines, _owner.Pos.SaleDiscountCents);
		if (plan.Problem is { } problem)
		{
			Error = problem;
			return;
		}
		Busy = true;
		Error = null;
		// The type is captured at send time, so Done, the production warning and the owner message
		// describe the account actually used even if IsTabs changes later.
		var tabs = _tabs;
		try
		{
			// Every attempt reuses the same _requestId for this dialog, so a resend after a failed
			// network call can be deduplicated by the server.
			var acc = await Service.LaunchAsync(accountId, new TableLaunchInput(_requestId, plan.Items));
			// O pedido na conta também cai na produção: avisa se não há impressora.
			_s.ShowProductionIfNoPrinterAsync(acc, plan.Items.Count, tabs);
			// The assembly is restarted only after the server accepted the launch; on failure the
			// cart stays intact for another try.
			_owner.Pos.Restart(); // pedido lançado: a montagem recomeça
			Done = (accountId, number, tabs);
			_owner.LaunchedToTable(PizzaTableLaunch.LaunchedText(tabs, number));
		}
		catch (ApiException e)
		{
			// 409 de preço/cardápio: ressincroniza o cardápio e refaz o preço da montagem.
			Error = await ErrorTextAsync(e, tabs);
		}
		finally { Busy = false; }
	}

	/// <summary>Texto do erro de lançamento; em 409 de menu/preço ressincroniza o cardápio antes.</summary>
	private async Task<string> ErrorTextAsync(ApiException e, bool tabs)
	{
		var line = _owner.Line;
		// The menu-specific text is used only when the code is a menu error and the sync returns a
		// menu; otherwise the generic mappings below apply.
		if (line.IsMenuError(e.Code) && await _s.SyncMenuAsync(line, true) is { } menu)
		{
			var changed = _owner.Pos.RepricePizzas(menu);
			// Repricing changes the total, so the bound Summary has to be refreshed by hand.
			OnPropertyChanged(nameof(Summary));
			if (e.Code == line.PriceChangedCode)
				return changed
					? $"O {line.MenuName} mudou: o pedido agora é {_owner.Pos.TotalText}. Confira com o cliente e lance de novo."
					: $"O preço de {line.SomeItem} mudou. Confira o pedido e lance de novo.";
			return _owner.Pos.Message ?? e.Message;
		}
		if (e.Code == "module_inactive")
			return $"O módulo {line.Title} não está ativo para lançar {line.Item} na conta (Loja APP).";
		if (e.Code == "product_not_found" || e.Code == "product_inactive")
			return "Um produto do pedido saiu do cadastro. Tire-o e lance de novo.";
		return TableWords.Of(tabs).Error(e);
	}

	/// <summary>Mensagem para o garçom depois de lançar: a montagem está livre.</summary>
	public string FreeText => "O pedido foi para a conta e para a produção. "
		+ (_owner.Line.IsAcai ? "O Açaí" : _owner.Line.IsSorvete ? "A Sorveteria" : _owner.Line.IsBurger ? "A Hamburgueria" : "A Pizzaria")
		+ " está livre para o próximo pedido.";

	/// <summary>Fecha o diálogo e abre a conta lançada.</summary>
	[RelayCommand]
	private void OpenAccount()
	{
		if (Done is not { } d) return;
		// The dialog is closed before the account screen is asked to open it.
		_s.CloseDialog();
		_owner.Shell?.OpenTableAccount(d.Tab, d.Id);
	}

	/// <summary>Fecha o diálogo, salvo durante um envio.</summary>
	[RelayCommand]
	private void Close()
	{
		// The dialog stays open during a request, so its outcome can still be shown.
		if (Busy) return;
		_s.CloseDialog();
	}
}
