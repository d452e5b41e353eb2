/*
 * Edits one customer or supplier (the owner's Kind) inside a dialog. The constructor starts a load
 * when it gets an id, which fills the bound fields from the API and then, where allowed, the
 * customer's credit summary. Property-changed hooks re-mask the document, phones, CEP and credit
 * limit as the user types, and a full CEP triggers an address lookup when the street is empty.
 * CNPJ import copies registry data into the fields. Save posts or patches a PartyInput, sends the
 * credit limit separately, reloads the owner's list and closes the dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Cadastro de cliente ou fornecedor. Carrega por id; a importação por CNPJ enche os campos
/// de tela e 'Salvar' confirma.
/// </summary>
public sealed partial class PartyEditorViewModel : ObservableObject
{
    readonly AppServices _s;
    readonly PartiesViewModel _owner;
    /// <summary>
    /// Null means a new record: IsNew, Title, CanDelete, ShowsCredit and Save's choice between POST
    /// and PATCH all depend on it, and only LoadAsync sets it.
    /// </summary>
    Party? _party;
    /// <summary>
    /// Sent with the save; it becomes true when the loaded party has RegistryImportedAt or after a
    /// successful import.
    /// </summary>
    bool _registryImported;
    /// <summary>
    /// Last credit loaded; SaveAsync compares the edited limit in cents with its LimitCents to
    /// decide whether to send a PUT.
    /// </summary>
    CustomerCredit? _credit;

    public PartyEditorViewModel(AppServices s, PartiesViewModel owner, string? id)
    {
        _s = s;
        _owner = owner;
        // Not awaited, so the constructor returns with empty fields and Busy set while loading;
        // load ApiExceptions end up in Error.
        if (id != null) _ = LoadAsync(id);
    }

    public PartyKind Kind => _owner.Kind;
    public bool IsNew => _party == null;
    public string Title => _party == null ? "Novo " + Kind.One : Kind.IsCustomers ? "Cliente" : "Fornecedor";
    public bool CanEdit => _owner.CanEdit;
    public bool CanDelete => _owner.Level >= 3 && _party != null;

    /// <summary>
    /// A missing user counts as finance level 0, so credit stays hidden.
    /// </summary>
    public bool ShowsCredit => Kind.IsCustomers && _party != null && (_s.Me?.Level("finance") ?? 0) >= 1;
    public bool CanEditCredit => (_s.Me?.Level("finance") ?? 0) >= 3;

    public IReadOnlyList<string> Ufs => Docs.Ufs;

    /// <summary>
    /// A document change refreshes the hint, CanImport and the enabled state of both commands.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(DocumentHint), nameof(CanImport))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand), nameof(ImportCnpjCommand))]
    string document = "";

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    string name = "";

    [ObservableProperty] string tradeName = "";

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    string phone = "";

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    string whatsapp = "";

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    string email = "";

    [ObservableProperty] string postalCode = "";
    [ObservableProperty] string street = "";
    [ObservableProperty] string number = "";
    [ObservableProperty] string complement = "";
    [ObservableProperty] string district = "";
    [ObservableProperty] string city = "";
    [ObservableProperty] string? state;
    [ObservableProperty] string reference = "";
    [ObservableProperty] bool active = true;

    /// <summary>Limite de fiado, em máscara de moeda ("" = sem fiado).</summary>
    [ObservableProperty] string creditLimit = "";

    /// <summary>Resumo 'Em aberto R$ x · disponível R$ y' vindo da API.</summary>
    [ObservableProperty] public partial string CreditText { get; private set; } = "";

    /// <summary>
    /// Flipping Busy re-evaluates Save and Import, so both are disabled while any request runs.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand), nameof(ImportCnpjCommand))]
    public partial bool Busy { get; private set; }

    [ObservableProperty] public partial string? Error { get; private set; }
    [ObservableProperty] public partial string? Info { get; private set; }

    public string? DocumentHint
    {
        get
        {
            var d = Docs.OnlyDigits(Document);
            // Hint only when the digit count fits a CPF (11) or CNPJ (14) but DocumentKind rejects
            // it; with 10 digits there is no hint, though Valid still fails.
            return d?.Length is 11 or 14 && Docs.DocumentKind(Document) == null
                ? "CPF/CNPJ inválido (confira os dígitos)." : null;
        }
    }
    public bool CanImport => Docs.DocumentKind(Document) == "pj" && CanEdit;

    async Task LoadAsync(string id)
    {
        Busy = true;
        try
        {
            var p = await _s.Api.GetAsync(Kind.Base + "/" + id, BelbezaJson.Default.Party);
            _party = p;
            Document = p.Document; Name = p.Name; TradeName = p.TradeName ?? "";
            // Only the first phone is editable; SaveAsync keeps the rest.
            Phone = p.Phones is { Count: > 0 } ps ? ps[0] : "";
            Whatsapp = p.Whatsapp ?? ""; Email = p.Email ?? "";
            Street = p.Street ?? ""; PostalCode = p.PostalCode ?? ""; Number = p.Number ?? "";
            Complement = p.Complement ?? ""; District = p.District ?? ""; City = p.City ?? "";
            State = p.State; Reference = p.Reference ?? "";
            Active = p.Status == "active"; _registryImported = p.RegistryImportedAt != null;
            // An empty name raises change for every property, so computed ones such as Title,
            // IsNew, CanDelete and ShowsCredit refresh now that _party is set.
            OnPropertyChanged(string.Empty);
            // Must come after _party is assigned because ShowsCredit requires it; it still runs
            // under Busy.
            if (ShowsCredit) await LoadCreditAsync(p.Id);
        }
        catch (ApiException ex) { Error = ex.Offline ? "Sem internet: o cadastro abre quando a conexão voltar." : ex.Message; }
        finally { Busy = false; }
    }

    async Task LoadCreditAsync(string id)
    {
        try
        {
            // On failure CreditText is cleared and _credit keeps its previous value, null on first
            // load.
            var c = await _s.Api.GetAsync("/finance/credit/" + id, BelbezaJson.Default.CustomerCredit);
            _credit = c;
            CreditLimit = Money.CentsToMask(c.LimitCents);
            CreditText = c.LimitCents is null ? "Sem fiado liberado."
                : $"Em aberto {Money.Brl(c.OpenCents)} · disponível {Money.Brl(c.AvailableCents)}";
        }
        catch (ApiException) { CreditText = ""; }
    }

    /// <summary>Preenche a rua e o bairro a partir do CEP completo (best effort, sem bloquear).</summary>
    async Task LookupCepAsync()
    {
        try
        {
            var cep = await _s.Api.GetAsync("/lookup/cep/" + Docs.OnlyDigits(PostalCode), BelbezaJson.Default.CepInfo);
            // The ?? keeps what the user typed when the lookup has no value for a field.
            Street = cep.Street ?? Street;
            District = cep.District ?? District;
            City = cep.City ?? City;
            State = cep.State ?? State;
        }
        catch (ApiException) { /* CEP desconhecido ou fora do ar: o balconista preenche à mão */ }
    }

    [RelayCommand(CanExecute = nameof(CanImportNow))]
    async Task ImportCnpjAsync()
    {
        Busy = true; Error = null;
        try
        {
            var r = await _s.Api.PostAsync(
                Kind.Base + "/cnpj-import",
                new CnpjImportInput(Docs.OnlyDigits(Document)),
                BelbezaJson.Default.CnpjImportInput, BelbezaJson.Default.CnpjImportResult);
            var reg = r.Registry;
            // Name is always overwritten; other fields change only when the registry supplies
            // them, and Phone goes through its mask hook.
            Name = reg.Name;
            TradeName = reg.TradeName ?? TradeName;
            if (reg.Phone != null) Phone = reg.Phone;
            if (reg.Email != null) Email = reg.Email;
            PostalCode = reg.PostalCode ?? PostalCode;
            Street = reg.Street ?? Street; Number = reg.Number ?? Number;
            Complement = reg.Complement ?? Complement; District = reg.District ?? District;
            City = reg.City ?? City; State = reg.State ?? State;
            // Stays true even if the user edits the imported fields before saving.
            _registryImported = true;
            Info = $"Dados da Receita Federal aplicados. Créditos restantes: {r.Credits.Available}.";
        }
        catch (ApiException ex) { Error = ex.Message; }
        finally { Busy = false; }
    }

    bool CanImportNow() => CanImport && !Busy;

    bool Valid()
    {
        var trimmed = Name.Trim();
        // The name must be 2 to 150 characters after trimming; optional fields pass when empty,
        // and email emptiness is judged on the trimmed text.
        return Docs.DocumentKind(Document) != null && trimmed.Length is >= 2 and <= 150
            && (Phone.Length == 0 || Docs.IsValidPhone(Phone))
            && (Whatsapp.Length == 0 || Docs.IsValidWhatsapp(Whatsapp))
            && (Email.Trim().Length == 0 || Docs.IsValidEmail(Email));
    }

    bool CanSave() => CanEdit && !Busy && Valid();

    /// <summary>
    /// Turns blank text into null and trims the rest, e.g. "  " gives null and " Loja " gives
    /// "Loja".
    /// </summary>
    static string? N(string v) { var t = v.Trim(); return t.Length > 0 ? t : null; }

    [RelayCommand(CanExecute = nameof(CanSave))]
    async Task SaveAsync()
    {
        Busy = true; Error = null;
        var phones = new List<string>();
        var p1 = Docs.OnlyDigits(Phone);
        // The first phone is stored as digits only, ahead of the kept extras.
        if (p1.Length > 0) phones.Add(p1);
        // preserva os telefones extras que o cadastro já tinha
        if (_party?.Phones is { } prev) phones.AddRange(prev.Skip(1));
        // Name runs of spaces collapse to one, e.g. "Ana   Maria " becomes "Ana Maria"; Contacts
        // and Version pass through from the loaded party, Version being null for a new one.
        var input = new PartyInput(
            Docs.OnlyDigits(Document),
            string.Join(' ', Name.Split(' ', StringSplitOptions.RemoveEmptyEntries)),
            N(TradeName),
            phones,
            Docs.OnlyDigits(Whatsapp) is { Length: > 0 } zap ? zap : null,
            N(Email)?.ToLowerInvariant(),
            Docs.OnlyDigits(PostalCode) is { Length: > 0 } cep ? cep : null,
            N(Street), N(Number), N(Complement), N(District), N(City),
            State, N(Reference),
            _party?.Contacts ?? Array.Empty<PartyContact>(),
            Active ? "active" : "inactive",
            _registryImported,
            _party?.Version);
        try
        {
            // POST to the collection for a new party, PATCH by id for an existing one.
            var saved = _party == null
                ? await _s.Api.PostAsync(Kind.Base, input, BelbezaJson.Default.PartyInput, BelbezaJson.Default.Party)
                : await _s.Api.PatchAsync(Kind.Base + "/" + _party.Id, input, BelbezaJson.Default.PartyInput, BelbezaJson.Default.Party);
            // o limite de fiado vai à parte, só quando mudou
            if (ShowsCredit && CanEditCredit && Money.MaskToCents(CreditLimit) != _credit?.LimitCents)
            {
                // Runs only after the party itself saved; if this PUT fails the party stays saved
                // and the dialog stays open showing the error.
                await _s.Api.PutAsync("/finance/credit/" + saved.Id,
                    new CreditLimitInput(Money.MaskToCents(CreditLimit)),
                    BelbezaJson.Default.CreditLimitInput, BelbezaJson.Default.CustomerCredit);
            }
            // The owner's list is reloaded before the dialog closes so it shows the saved data.
            await _owner.LoadAsync();
            _s.CloseDialog();
        }
        catch (ApiException ex) { Error = ex.Message; }
        finally { Busy = false; }
    }

    [RelayCommand]
    void Delete()
    {
        var party = _party;
        // The command has no CanExecute, so the permission and new-record checks are repeated
        // here.
        if (party == null || !CanDelete) return;
        // The confirmation callback deletes and then reloads the list; an API failure is swallowed
        // and the record stays on screen.
        _s.ShowDialog(new ConfirmViewModel(_s,
            "Excluir " + party.Name + "?", Kind.DeleteHint, "Excluir", true,
            async () => {
            try
            {
                await _s.Api.DeleteAsync(Kind.Base + "/" + party.Id, BelbezaJson.Default.OkResult);
                await _owner.LoadAsync();
            }
            catch (ApiException) { /* o cadastro segue na tela */ }
        }));
    }

    [RelayCommand]
    void Cancel()
    {
        // Closing is ignored while a request is running.
        if (!Busy) _s.CloseDialog();
    }

    partial void OnDocumentChanged(string value)
    {
        var m = Docs.MaskDocument(value);
        // Setting the masked value re-enters this hook; on that pass the mask matches and it
        // stops. The hooks below work the same way.
        if (m != value) Document = m;
    }

    partial void OnPhoneChanged(string value)
    {
        var m = Docs.MaskPhone(value);
        if (m != value) Phone = m;
    }

    partial void OnWhatsappChanged(string value)
    {
        var m = Docs.MaskPhone(value);
        if (m != value) Whatsapp = m;
    }

    partial void OnPostalCodeChanged(string value)
    {
        var m = Docs.MaskCep(value);
        // Returns after re-masking because the re-entered call, with the masked value, does the
        // lookup check.
        if (m != value) { PostalCode = m; return; }
        // Looks up only with 8 digits and an empty street, but then may overwrite district, city
        // and state already entered.
        if (Docs.OnlyDigits(value).Length == 8 && Street.Length == 0) _ = LookupCepAsync();
    }

    partial void OnCreditLimitChanged(string value)
    {
        var m = Money.MaskMoney(value);
        if (m != value) CreditLimit = m;
    }
}
