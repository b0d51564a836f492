<?xml version="1.0" encoding="utf-8"?>
<!--
  OGJ: turns the document OGJLoadAndParse builds (one Crude per crude on the sheet) into the
  Crudes document that ParseToAssayManager reads. The parser already writes the Cut (P
  attributes, IBP and FBP), the DistillationInput, GCInput and BulkLightEndInfo blocks in their
  final form; this sheet renames the column labels that stand for assay properties, sets their
  units, writes the light-end component labels as the component list names them and the vol %
  basis as "vol %". Any other label is copied under its own name.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml"/>

  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>
  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="InputOptionInfo"/>

  <xsl:template match="@CompBasis[. = 'vt %']">
    <xsl:attribute name="CompBasis">vol %</xsl:attribute>
  </xsl:template>

  <!-- The whole-crude row has no range: its curve spans IBP to FBP. -->
  <xsl:template match="DistillationInput/Cut[@IBP = '' and contains(translate(@Name, 'C', 'c'), 'crude')]">
    <xsl:copy>
      <xsl:apply-templates select="@*"/>
      <xsl:attribute name="IBP">IBP</xsl:attribute>
      <xsl:attribute name="FBP">FBP</xsl:attribute>
      <xsl:apply-templates select="node()"/>
    </xsl:copy>
  </xsl:template>

  <!-- Light-end column labels as the component list names them: "Iso-Pentane" is ISOPENTANE. -->
  <xsl:template match="Component/@Label">
    <xsl:variable name="label" select="translate(., $lower, $upper)"/>
    <xsl:attribute name="Label">
      <xsl:choose>
        <xsl:when test="starts-with($label, 'ISO-')">ISO<xsl:value-of select="substring($label, 5)"/></xsl:when>
        <xsl:when test="$label = '2,2-DIMETHYLPROPANE'">2,2-DIMETHYL-PROPANE</xsl:when>
        <xsl:otherwise><xsl:value-of select="$label"/></xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
  </xsl:template>

  <xsl:template match="BulkProperty/* | Crude/Cut/*">
    <xsl:variable name="n" select="translate(name(), $upper, $lower)"/>
    <xsl:variable name="u" select="translate(@Unit, concat($upper, ' '), $lower)"/>
    <xsl:variable name="name">
      <xsl:choose>
        <xsl:when test="$n = 'yield' and $u = 'wt%'">CutYieldByWt</xsl:when>
        <xsl:when test="$n = 'yield'">CutYieldByVol</xsl:when>
        <xsl:when test="$n = 'api_gravity'">API_Gravity</xsl:when>
        <xsl:when test="$n = 'specific_gravity'">StdLiquidDensity</xsl:when>
        <xsl:when test="$n = 'sulfur'">SulfurByWt</xsl:when>
        <xsl:when test="$n = 'mercaptan_sulfur'">MercaptanSulfurByWt</xsl:when>
        <xsl:when test="$n = 'hydrogen_sulfide'">HydrogenSulfide</xsl:when>
        <xsl:when test="$n = 'nitrogen'">NitrogenByWt</xsl:when>
        <xsl:when test="$n = 'basic_nitrogen'">BasicNitrogenByWt</xsl:when>
        <xsl:when test="$n = 'hydrogen'">HydrogenByWt</xsl:when>
        <xsl:when test="$n = 'carbon'">CarbonByWt</xsl:when>
        <xsl:when test="$n = 'pour_pt.'">PourPoint</xsl:when>
        <xsl:when test="$n = 'cloud_pt.'">CloudPoint</xsl:when>
        <xsl:when test="$n = 'freeze_pt.'">FreezePoint</xsl:when>
        <xsl:when test="$n = 'smoke_pt.'">SmokePt</xsl:when>
        <xsl:when test="$n = 'aniline_pt.'">AnilinePoint</xsl:when>
        <xsl:when test="$n = 'flash_pt.'">FlashPoint</xsl:when>
        <xsl:when test="$n = 'penetration'">Penetration</xsl:when>
        <xsl:when test="$n = 'viscosity'">KinematicViscosity</xsl:when>
        <xsl:when test="$n = 'refractive_index'">RefractIdx</xsl:when>
        <xsl:when test="$n = 'rvp'">RVP</xsl:when>
        <xsl:when test="$n = 'total_acid_number'">TotalAcidNumber</xsl:when>
        <xsl:when test="$n = 'micro_carbon_residue'">MicroCarbonResidueByWt</xsl:when>
        <xsl:when test="$n = 'conradson_carbon'">ConradsonCarbonByWt</xsl:when>
        <xsl:when test="$n = 'ramsbottom_carbon'">RamsCarbonResidueByWt</xsl:when>
        <xsl:when test="$n = 'asphaltenes'">AsphalteneByWt</xsl:when>
        <xsl:when test="$n = 'wax'">WaxContent</xsl:when>
        <xsl:when test="$n = 'salt'">SaltByWt</xsl:when>
        <xsl:when test="$n = 'water'">WaterByWt</xsl:when>
        <xsl:when test="$n = 'nickel'">NickelByWt</xsl:when>
        <xsl:when test="$n = 'vanadium'">VanadiumByWt</xsl:when>
        <xsl:when test="$n = 'iron'">IronByWt</xsl:when>
        <xsl:when test="$n = 'sodium'">SodiumByWt</xsl:when>
        <xsl:when test="$n = 'copper'">CopperByWt</xsl:when>
        <xsl:when test="$n = 'paraffins' and $u = 'wt%'">ParaffinsByWt</xsl:when>
        <xsl:when test="$n = 'paraffins'">ParaffinsByVol</xsl:when>
        <xsl:when test="$n = 'naphthenes' and $u = 'wt%'">NaphthenesByWt</xsl:when>
        <xsl:when test="$n = 'naphthenes'">NaphthenesByVol</xsl:when>
        <xsl:when test="$n = 'aromatics' and $u = 'wt%'">AromByWt</xsl:when>
        <xsl:when test="$n = 'aromatics'">AromByVol</xsl:when>
        <xsl:when test="$n = 'ron' and @ParameterValue = ''">RONClear</xsl:when>
        <xsl:when test="$n = 'mon' and @ParameterValue = ''">MONClear</xsl:when>
        <xsl:when test="$n = 'cetane_index'">CetaneIndex</xsl:when>
        <xsl:when test="$n = 'cetane_number'">CetaneNumber</xsl:when>
        <xsl:when test="$n = 'watson_k'">Watson_K</xsl:when>
        <xsl:when test="$n = 'molecular_weight'">MolecularWeight</xsl:when>
        <xsl:otherwise><xsl:value-of select="name()"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$name}">
      <xsl:copy-of select="@*"/>
      <xsl:attribute name="Unit">
        <xsl:choose>
          <xsl:when test="$name = 'StdLiquidDensity'">SG_60/60</xsl:when>
          <xsl:when test="$u = 'wt%'">wt %</xsl:when>
          <xsl:when test="$u = 'vol%'">vol %</xsl:when>
          <xsl:otherwise><xsl:value-of select="@Unit"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:copy-of select="node()"/>
    </xsl:element>
  </xsl:template>
</xsl:stylesheet>
